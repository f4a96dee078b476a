using System.Collections.Generic;
using Engine;

namespace Collapsing
{
	// A play: the grid dropped in, its collapses, the bet taken and what was granted (credits counted in bets; times CreditResultScalar in credits).
	public class CollapsingReelGameResult
	{
		public List<List<string>> StartingGrid { get; set; }
		public List<GridOperationWithResults> Operations { get; set; } = new List<GridOperationWithResults>();
		public Resource BetResource { get; set; }
		public double CreditResultScalar { get; set; }
		public List<Resource> ResourceGranted { get; set; } = new List<Resource>();
	}
}
