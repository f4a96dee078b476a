/*
 * A symbol together with two integer coordinates, x and y.
 */
namespace Engine
{
    public class SymbolWithPosition
    {
        public Symbol Symbol { get; set; }
        public int x { get; set; }
        public int y { get; set; }
    }
}
