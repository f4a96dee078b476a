/*
 * A payline win with its symbols; GetWinningPaylineSymbols returns all of them, or only those
 * counted toward the payout.
 */
using System.Collections.Generic;
using System.Linq;

namespace Engine
{
    public class WinningLine : Winning
    {
        public Payline Payline { get; set; }
        // The symbols along the payline, one per reel.
        public List<SymbolWithPosition> Symbols { get; set; }

        public List<SymbolWithPosition> GetWinningPaylineSymbols(bool onlyMatching)
        {
            if (!onlyMatching || Payout is UnorderedLinePayout)
            {
                return onlyMatching ? Symbols.Where(s => s.Symbol.CanStandIn(Payout.Symbol)).ToList() : Symbols;
            }
            return Symbols.Take(Payout.Count).ToList();
        }
    }
}
