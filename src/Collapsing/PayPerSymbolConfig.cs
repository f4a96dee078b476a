using System.Linq;

namespace Collapsing
{
	// The pay of a matched symbol: BasePay bets times the Score of the first tier of PayHierarchy whose Matches is above
	// the count so far (the last tier past them all).
	public class PayPerSymbolConfig
	{
		public class PayConfig
		{
			public int Matches { get; set; }
			public double Score { get; set; }
		}

		public double BasePay { get; set; } = 0.1;
		public PayConfig[] PayHierarchy { get; set; } = new PayConfig[0];

		public double GetScoreForMatches(int matches)
		{
			return PayHierarchy.Length == 0 ? 1 : (PayHierarchy.FirstOrDefault(p => p.Matches > matches) ?? PayHierarchy[PayHierarchy.Length - 1]).Score;
		}

		// How far the count is through its tier, 0 to 1 (1 past the last).
		public float GetPercentThroughConfig(int matches)
		{
			int tier = System.Array.FindIndex(PayHierarchy, p => p.Matches > matches);
			if (tier < 0)
			{
				return 1;
			}
			int start = tier == 0 ? 0 : PayHierarchy[tier - 1].Matches;
			return (float)(matches - start) / (PayHierarchy[tier].Matches - start);
		}
	}
}
