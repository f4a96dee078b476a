/*
 * Pairs a symbol with a weight; the weight, piece count and sub-piece position all default to 1.
 */
namespace Engine
{
    public class WeightedSymbol
    {
        public Symbol Symbol { get; set; }
        public double Weight { get; set; } = 1;
        public int TotalPieces { get; set; } = 1;
        public int SubPiecePosition { get; set; } = 1;
    }
}
