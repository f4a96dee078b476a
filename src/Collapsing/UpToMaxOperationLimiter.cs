namespace Collapsing
{
	public class UpToMaxOperationLimiter : IGridOperationLimiter
	{
	}
}
