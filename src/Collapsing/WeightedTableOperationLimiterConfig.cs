namespace Collapsing
{
	public class WeightedTableOperationLimiterConfig
	{
	}
}
