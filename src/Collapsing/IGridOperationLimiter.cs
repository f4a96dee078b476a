namespace Collapsing
{
	public interface IGridOperationLimiter
	{
	}
}
