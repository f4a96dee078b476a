using System.Collections.Generic;
using System.Linq;
using Engine;

namespace Collapsing
{
	// Each matched symbol pays at the tier of the symbols matched before it in the play.
	public class PayPerSymbolPayoutScalar : IPayoutScalar
	{
		public PayPerSymbolPayoutScalar(PayPerSymbolConfig config)
		{
			Config = config;
		}

		public PayPerSymbolConfig Config { get; private set; }

		public List<Resource> GetPayouts(List<string> matched, int matchedBefore, int collapsesBefore)
		{
			return new List<Resource> { new Resource { Name = "Credits", Count = Enumerable.Range(matchedBefore, matched.Count).Sum(n => Config.BasePay * Config.GetScoreForMatches(n)) } };
		}
	}
}
