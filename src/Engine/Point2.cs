/*
 * Holds a pair of integers, x and y, each zero until set.
 */
namespace Engine
{
    public class Point2
    {
        public int x { get; set; }
        public int y { get; set; }
    }
}
