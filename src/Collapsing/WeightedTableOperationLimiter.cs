namespace Collapsing
{
	public class WeightedTableOperationLimiter : IGridOperationLimiter
	{
	}
}
