namespace Collapsing
{
	public interface IGridOperationLimiter
	{
		// How many grid operations (collapses) one spin may run.
		int GetOperationLimit(System.Random random);
	}
}
