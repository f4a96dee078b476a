/*
 * Weighted rows pairing a collapse count with its draw weight, read by
 * WeightedTableOperationLimiter.
 */
using System.Collections.Generic;

namespace Collapsing
{
	// { "Table": [ { "Operations": 3, "Weight": 10 }, ... ] }
	public class WeightedTableOperationLimiterConfig
	{
		public List<Row> Table { get; set; } = new List<Row>();

		public class Row
		{
			public int Operations { get; set; }
			public int Weight { get; set; }
		}
	}
}
