using System.Collections.Generic;
using Engine;

namespace Collapsing
{
	// One collapse: the matched cells ([x][y], y 0 the bottom row) and their symbols, what they paid (in bets), and the grid after it.
	public class GridOperationWithResults
	{
		public List<Point2> Matches { get; set; } = new List<Point2>();
		public List<string> MatchedSymbols { get; set; } = new List<string>();
		public List<Resource> Payouts { get; set; } = new List<Resource>();
		// The symbols matched before and with this collapse in the play.
		public int TotalMatched { get; set; }
		public List<List<string>> Grid { get; set; }
	}
}
