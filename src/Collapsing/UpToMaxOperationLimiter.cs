using System;

namespace Collapsing
{
	public class UpToMaxOperationLimiter : IGridOperationLimiter
	{
		public UpToMaxOperationLimiter(int max)
		{
			Max = max;
		}

		public int Max { get; private set; }

		public int GetMaxOperations(Random random)
		{
			return Max;
		}
	}
}
