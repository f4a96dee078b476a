using System.Collections.Generic;

namespace Engine
{
    // A super symbol of Size x Size reels and rows drawn at reel X, row Y.
    public class SuperSymbolVisualBuff : Buff
    {
        public Symbol SuperSymbol { get; set; }
        public int X { get; set; }
        public int Y { get; set; }
        public int Size { get; set; }
        public List<int> TeaseOffsets { get; set; } = new List<int>();
        // A tease: the super symbol only passes by on the spinning reels and doesn't land.
        public bool IsTeasedMiss { get; set; }
    }
}
