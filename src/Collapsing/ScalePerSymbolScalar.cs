using System.Collections.Generic;
using System.Linq;
using Engine;

namespace Collapsing
{
	// The cells of a symbol that a collapse matches pay at the tier of how many they are: the more of a symbol, the more each pays.
	public class ScalePerSymbolScalar : IPayoutScalar
	{
		public ScalePerSymbolScalar(PayPerSymbolConfig config)
		{
			Config = config;
		}

		public PayPerSymbolConfig Config { get; private set; }

		public List<Resource> GetPayouts(List<string> matched, int matchedBefore, int collapsesBefore)
		{
			return new List<Resource> { new Resource { Name = "Credits", Count = matched.GroupBy(s => s).Sum(g => g.Count() * Config.BasePay * Config.GetScoreForMatches(g.Count() - 1)) } };
		}
	}
}
