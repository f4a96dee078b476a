namespace Collapsing
{
	public class PayPerSymbolConfig
	{
		public class PayConfig
		{
		}
	}
}
