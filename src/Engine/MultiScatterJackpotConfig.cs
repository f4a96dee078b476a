using System.Collections.Generic;
using System.Linq;

namespace Engine
{
    // Jackpots won by how many of the scatter Symbol a spin shows anywhere: MatchCounts[i] of them pay Jackpots[i] times the bet,
    // when the bet is at least MinBet.
    public class MultiScatterJackpotConfig
    {
        public string Symbol { get; set; }
        public double MinBet { get; set; }
        public List<int> MatchCounts { get; set; } = new List<int>();
        public List<double> Jackpots { get; set; } = new List<double>();

        // The jackpot that the window wins, noted in the spin's result and added to its winnings (a WinningJackpot, which the machine
        // pays with the others); null when it wins none.
        public MultiScatterJackpotResult GetResult(SpinResult result, double bet)
        {
            List<Symbol> scatters = result.MachineSymbols.SelectMany(reel => reel.Where(s => s.Name == Symbol)).ToList();
            int index = MatchCounts.IndexOf(scatters.Count);
            if (index < 0 || bet < MinBet)
            {
                return null;
            }
            Resource reward = new Resource { Name = "Credits", Count = Jackpots[index] * bet };
            result.Winnings.Add(new WinningJackpot { Payout = new Payout { Symbol = scatters[0], Type = "Scatter", Count = scatters.Count, Amount = Jackpots[index] }, Reward = reward });
            result.MultiScatterJackpotResult = new MultiScatterJackpotResult { MatchCount = scatters.Count, Reward = reward };
            return result.MultiScatterJackpotResult;
        }
    }
}
