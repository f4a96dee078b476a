using System.Collections.Generic;

namespace Engine
{
	// MatchCounts[i] or more Symbol anywhere on the window win Jackpots[i] times the bet (the biggest count reached), on bets of at least MinBet.
	public class MultiScatterJackpotConfig
	{
		public string Symbol { get; set; }
		public List<int> MatchCounts { get; set; } = new List<int>();
		public List<double> Jackpots { get; set; } = new List<double>();
		public double MinBet { get; set; }
	}
}
