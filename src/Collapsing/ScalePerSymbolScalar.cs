namespace Collapsing
{
	// Scales by the tier of the cells matched in this collapse alone.
	public class ScalePerSymbolScalar : IPayoutScalar
	{
		public ScalePerSymbolScalar(PayPerSymbolConfig config)
		{
			Config = config;
		}

		public PayPerSymbolConfig Config { get; private set; }

		public double GetScalar(int collapse, int matched, int matchedBefore)
		{
			return Config.GetScoreForMatches(matched);
		}
	}
}
