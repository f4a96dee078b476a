using System.Collections.Generic;
using Engine;

namespace Collapsing
{
	// One collapse: the grid it played on ([column][row], row 0 at the bottom), the matched cells, and what they paid (bet multiples).
	public class GridOperationWithResults
	{
		public List<List<string>> Grid { get; set; }
		public List<Point2> Matches { get; set; } = new List<Point2>();
		public List<Resource> Payouts { get; set; } = new List<Resource>();
	}
}
