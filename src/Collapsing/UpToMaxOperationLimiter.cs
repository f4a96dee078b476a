/*
 * Allows a fixed number of collapses per spin and ignores the random source.
 */
namespace Collapsing
{
	public class UpToMaxOperationLimiter : IGridOperationLimiter
	{
		public UpToMaxOperationLimiter(int max)
		{
			Max = max;
		}

		public int Max { get; private set; }

		public int GetOperationLimit(System.Random random)
		{
			return Max;
		}
	}
}
