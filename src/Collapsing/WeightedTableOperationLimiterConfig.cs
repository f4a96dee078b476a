using System.Collections.Generic;

namespace Collapsing
{
	// The weight of each limit of collapses, by the limit: {"Weights": {"0": 50, "1": 30, "4": 5}}.
	public class WeightedTableOperationLimiterConfig
	{
		public Dictionary<int, double> Weights { get; set; } = new Dictionary<int, double>();
	}
}
