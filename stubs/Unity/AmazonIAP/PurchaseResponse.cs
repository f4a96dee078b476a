// Stand-in for Amazon IAP: the answer to a purchase.
namespace com.amazon.device.iap.cpt
{
	public class PurchaseResponse
	{
	}
}
