namespace Collapsing
{
	public class ScalePerSymbolScalar : IPayoutScalar
	{
	}
}
