using System.Collections.Generic;

namespace Collapsing
{
	// A collapsing reel game: a Width x Height grid of symbols drawn with SymbolWeights; MinMatch or more of a symbol in a row or
	// column match, collapse (the symbols above drop, new ones fall in from the top) and pay through the payout scalar.
	public class CollapsingReelConfig
	{
		public string Name { get; set; }
		public string BetResourceName { get; set; } = "Credits";
		public int Width { get; set; } = 5;
		public int Height { get; set; } = 5;
		public int MinMatch { get; set; } = 3;
		public Dictionary<string, double> SymbolWeights { get; set; } = new Dictionary<string, double>();
		// PayPerCollapseSymbolPayoutScalar, ScalePerSymbolScalar; none: PayPerSymbolPayoutScalar.
		public string PayoutScalarClass { get; set; }
		// WeightedTableOperationLimiter; none: UpToMaxOperationLimiter (8).
		public string OperationLimiterClass { get; set; }
	}
}
