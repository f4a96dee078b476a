namespace Collapsing
{
	public class PayPerCollapseSymbolPayoutScalar : IPayoutScalar
	{
	}
}
