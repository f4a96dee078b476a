/*
 * A named amount that is owned, spent (negative) or won.
 */
namespace Engine
{
    public class Resource
    {
        public string Name { get; set; }
        public double Count { get; set; }
    }
}
