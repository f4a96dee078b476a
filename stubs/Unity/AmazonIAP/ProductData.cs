// Stand-in for Amazon IAP: a product the store knows.
namespace com.amazon.device.iap.cpt
{
	public class ProductData
	{
	}
}
