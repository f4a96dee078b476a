using System;

namespace Collapsing
{
	public class UpToMaxOperationLimiter : IGridOperationLimiter
	{
		private readonly int m_max;

		public UpToMaxOperationLimiter(int max)
		{
			m_max = max;
		}

		public int GetMaxOperations(Random random)
		{
			return m_max;
		}
	}
}
