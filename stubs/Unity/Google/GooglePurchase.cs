// Stand-in for Prime31 Google In-App Billing: an owned, not yet consumed purchase.
namespace Google
{
	public class GooglePurchase
	{
		public string productId;
	}
}
