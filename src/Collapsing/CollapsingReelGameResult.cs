using System.Collections.Generic;
using Engine;

namespace Collapsing
{
	// A spin of the collapsing game: what it cost, its collapses, what they granted (credits as bet multiples) and the credits per multiple.
	public class CollapsingReelGameResult
	{
		public Resource BetResource { get; set; }
		public double CreditResultScalar { get; set; }
		public List<GridOperationWithResults> Operations { get; set; } = new List<GridOperationWithResults>();
		public List<Resource> ResourceGranted { get; set; } = new List<Resource>();
		public List<List<string>> FinalGrid { get; set; }
	}
}
