using System;
using System.Linq;

namespace Collapsing
{
	// Draws each spin's collapse limit from the weighted table.
	public class WeightedTableOperationLimiter : IGridOperationLimiter
	{
		public WeightedTableOperationLimiter(WeightedTableOperationLimiterConfig config)
		{
			Config = config;
		}

		public WeightedTableOperationLimiterConfig Config { get; private set; }

		public int GetMaxOperations(Random random)
		{
			double draw = random.NextDouble() * Config.Entries.Sum(e => e.Weight);
			foreach (WeightedTableOperationLimiterConfig.Entry entry in Config.Entries)
			{
				draw -= entry.Weight;
				if (draw < 0)
				{
					return entry.Max;
				}
			}
			return Config.Entries.Count > 0 ? Config.Entries[Config.Entries.Count - 1].Max : 0;
		}
	}
}
