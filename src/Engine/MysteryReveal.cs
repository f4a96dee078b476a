using System.Collections.Generic;

namespace Engine
{
    // The mystery symbols' reveal: what they turned into, and each reel's middle-row symbol after it.
    public class MysteryReveal
    {
        public Symbol RevealedSymbol { get; set; }
        public List<Symbol> ActualResults { get; set; } = new List<Symbol>();
    }
}
