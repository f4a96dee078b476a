// The purchase a support email is about.
public class PurchaseFailedPayload
{
	public string PackageName { get; set; }
	public string PurchaseTime { get; set; }
	public string TimeZone { get; set; }
}
