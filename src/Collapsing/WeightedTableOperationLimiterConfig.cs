using System.Collections.Generic;

namespace Collapsing
{
	// The collapse limits a spin may draw, each with its weight: {"Entries": [{"Max", "Weight"}]}.
	public class WeightedTableOperationLimiterConfig
	{
		public List<Entry> Entries { get; set; } = new List<Entry>();

		public class Entry
		{
			public int Max { get; set; }
			public double Weight { get; set; }
		}
	}
}
