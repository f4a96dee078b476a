using System.Collections.Generic;

namespace Collapsing
{
	// A collapsing reel game, from JSON: the grid's size, the symbols that fill it, the run length that matches, each symbol's pay
	// (bet multiple per matched cell), and the payout scalar and operation limiter classes to use (none: PayPerSymbol, UpToMax 8).
	public class CollapsingReelConfig
	{
		public string Name { get; set; }
		public string BetResourceName { get; set; } = "Credits";
		public int Width { get; set; } = 5;
		public int Height { get; set; } = 5;
		public int MinMatch { get; set; } = 3;
		public List<string> Symbols { get; set; } = new List<string>();
		public Dictionary<string, double> SymbolPays { get; set; } = new Dictionary<string, double>();
		public string PayoutScalarClass { get; set; }
		public string OperationLimiterClass { get; set; }
	}
}
