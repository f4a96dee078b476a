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

		// The jackpot that the window wins, paid to the user and noted in the spin's result; null when it wins none.
		public MultiScatterJackpotResult GetResult(SpinResult result, double bet, User user)
		{
			int count = result.MachineSymbols.Sum(reel => reel.Count(s => s.Name == Symbol));
			int index = MatchCounts.IndexOf(count);
			if (index < 0 || bet < MinBet)
			{
				return null;
			}
			Resource reward = new Resource { Name = "Credits", Count = Jackpots[index] * bet };
			result.WinningResources.Add(reward);
			result.MultiScatterJackpotResult = new MultiScatterJackpotResult { MatchCount = count, Reward = reward };
			user.UpdateResource(reward);
			return result.MultiScatterJackpotResult;
		}
	}
}
