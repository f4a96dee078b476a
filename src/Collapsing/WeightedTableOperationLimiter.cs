using System;
using System.Linq;

namespace Collapsing
{
	// Draws each play's limit of collapses from a weighted table.
	public class WeightedTableOperationLimiter : IGridOperationLimiter
	{
		private readonly WeightedTableOperationLimiterConfig m_config;

		public WeightedTableOperationLimiter(WeightedTableOperationLimiterConfig config)
		{
			m_config = config;
		}

		public int GetMaxOperations(Random random)
		{
			double pick = random.NextDouble() * m_config.Weights.Values.Sum();
			foreach (var entry in m_config.Weights.OrderBy(w => w.Key))
			{
				if ((pick -= entry.Value) < 0)
				{
					return entry.Key;
				}
			}
			return m_config.Weights.Keys.DefaultIfEmpty(0).Max();
		}
	}
}
