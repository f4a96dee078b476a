using System;

namespace Collapsing
{
	// How many collapses a play may have; past it, the symbols that fall in make no new match
	// (the symbols that drop may still match among themselves).
	public interface IGridOperationLimiter
	{
		int GetMaxOperations(Random random);
	}
}
