/*
 * Pairs machine names (or "Default") with the bets offered on them.
 */
using System.Collections.Generic;

namespace Engine.Config
{
    public class MachineBet
    {
        public List<string> Names { get; set; } = new List<string>();
        public List<Bet> Bets { get; set; } = new List<Bet>();
    }
}
