namespace Talvirio.Api.Requests
{
	public class VerifyAmazonPurchaseRequest : ITalvirioRequest
	{
	}
}
