using System.Collections.Generic;
using Engine;

namespace Collapsing
{
	// Each matched symbol pays at the tier of the collapses before its own in the play.
	public class PayPerCollapseSymbolPayoutScalar : IPayoutScalar
	{
		public PayPerCollapseSymbolPayoutScalar(PayPerSymbolConfig config)
		{
			Config = config;
		}

		public PayPerSymbolConfig Config { get; private set; }

		public List<Resource> GetPayouts(List<string> matched, int matchedBefore, int collapsesBefore)
		{
			return new List<Resource> { new Resource { Name = "Credits", Count = matched.Count * Config.BasePay * Config.GetScoreForMatches(collapsesBefore) } };
		}
	}
}
