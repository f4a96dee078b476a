namespace Engine
{
    // A symbol that stays on the reels at (X, Y) for the next spins.
    public class StickySymbolBuff : Buff
    {
        public Symbol StuckSymbol { get; set; }
        /// <summary>
        /// Nothing here checks X and Y against the window size.
        /// </summary>
        public int X { get; set; }
        public int Y { get; set; }
    }
}
