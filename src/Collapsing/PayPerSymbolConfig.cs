using System;

namespace Collapsing
{
	// Pay tiers by symbols matched so far: below PayHierarchy[i].Matches the score is PayHierarchy[i].Score; the last tier holds above.
	public class PayPerSymbolConfig
	{
		public PayConfig[] PayHierarchy { get; set; } = new PayConfig[0];

		public double GetScoreForMatches(int matches)
		{
			return Tier(matches).Score;
		}

		// How far matches has come through its tier, 0 to 1.
		public float GetPercentThroughConfig(int matches)
		{
			int index = Array.IndexOf(PayHierarchy, Tier(matches));
			int from = index > 0 ? PayHierarchy[index - 1].Matches : 0;
			int to = PayHierarchy.Length == 0 ? 1 : PayHierarchy[index].Matches;
			return to <= from ? 1f : Math.Min(1f, (float)(matches - from) / (to - from));
		}

		private PayConfig Tier(int matches)
		{
			foreach (PayConfig config in PayHierarchy)
			{
				if (config.Matches > matches)
				{
					return config;
				}
			}
			return PayHierarchy.Length > 0 ? PayHierarchy[PayHierarchy.Length - 1] : new PayConfig { Score = 1 };
		}

		public class PayConfig
		{
			public int Matches { get; set; }
			public double Score { get; set; } = 1;
		}
	}
}
