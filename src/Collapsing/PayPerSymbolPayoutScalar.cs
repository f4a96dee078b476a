namespace Collapsing
{
	// Scales by the tier of all the cells matched so far in the spin.
	public class PayPerSymbolPayoutScalar : IPayoutScalar
	{
		public PayPerSymbolPayoutScalar(PayPerSymbolConfig config)
		{
			Config = config;
		}

		public PayPerSymbolConfig Config { get; private set; }

		public double GetScalar(int collapse, int matched, int matchedBefore)
		{
			return Config.GetScoreForMatches(matchedBefore + matched);
		}
	}
}
