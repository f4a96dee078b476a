// Stand-in for Amazon IAP: the answer to a purchase updates request.
namespace com.amazon.device.iap.cpt
{
	public class GetPurchaseUpdatesResponse
	{
	}
}
