using System;

namespace Collapsing
{
	// How many collapses a spin may play.
	public interface IGridOperationLimiter
	{
		int GetMaxOperations(Random random);
	}
}
