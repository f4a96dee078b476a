namespace Collapsing
{
	// Scales by the tier of the collapse's number in the spin (cascade level).
	public class PayPerCollapseSymbolPayoutScalar : IPayoutScalar
	{
		public PayPerCollapseSymbolPayoutScalar(PayPerSymbolConfig config)
		{
			Config = config;
		}

		public PayPerSymbolConfig Config { get; private set; }

		public double GetScalar(int collapse, int matched, int matchedBefore)
		{
			return Config.GetScoreForMatches(collapse);
		}
	}
}
