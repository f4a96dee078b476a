namespace Collapsing
{
	// What a collapse's pay is multiplied by: given the collapse's number in the spin, its matched cells, and the cells matched before it.
	public interface IPayoutScalar
	{
		double GetScalar(int collapse, int matched, int matchedBefore);
	}
}
