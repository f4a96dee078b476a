using System.Collections.Generic;
using System.Linq;
using Engine;

namespace Collapsing
{
	// Each match of a symbol pays its symbols at the tier of its own size: bigger matches pay more a symbol.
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
