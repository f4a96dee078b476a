namespace Collapsing
{
	public interface IPayoutScalar
	{
	}
}
