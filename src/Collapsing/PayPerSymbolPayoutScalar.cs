namespace Collapsing
{
	public class PayPerSymbolPayoutScalar : IPayoutScalar
	{
	}
}
