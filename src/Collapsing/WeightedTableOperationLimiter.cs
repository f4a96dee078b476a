/*
 * Draws how many collapses a spin may run from a weighted table, using an empty table when no
 * config is given.
 */
namespace Collapsing
{
	public class WeightedTableOperationLimiter : IGridOperationLimiter
	{
		public WeightedTableOperationLimiter(WeightedTableOperationLimiterConfig config)
		{
			Config = config ?? new WeightedTableOperationLimiterConfig();
		}

		public WeightedTableOperationLimiterConfig Config { get; private set; }

		// Draws a row with a chance proportional to its weight.
		public int GetOperationLimit(System.Random random)
		{
			int total = 0;
			foreach (WeightedTableOperationLimiterConfig.Row row in Config.Table)
			{
				// Negative weights count as zero; e.g. weights 10 and 30 give a total of 40.
				total += System.Math.Max(0, row.Weight);
			}
			// An empty or all-zero table allows no collapses.
			if (total == 0)
			{
				return 0;
			}
			int pick = random.Next(total);
			foreach (WeightedTableOperationLimiterConfig.Row row in Config.Table)
			{
				// E.g. with weights 10 and 30, a pick of 15 drops to 5 after the first row and
				// below zero at the second, which is returned.
				pick -= System.Math.Max(0, row.Weight);
				if (pick < 0)
				{
					return row.Operations;
				}
			}
			return 0;
		}
	}
}
