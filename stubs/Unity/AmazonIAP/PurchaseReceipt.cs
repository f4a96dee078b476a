// Stand-in for Amazon IAP: the receipt of a purchase.
namespace com.amazon.device.iap.cpt
{
	public class PurchaseReceipt
	{
		public string ReceiptId { get; set; }
	}
}
