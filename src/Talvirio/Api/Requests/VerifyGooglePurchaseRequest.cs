namespace Talvirio.Api.Requests
{
	public class VerifyGooglePurchaseRequest : ITalvirioRequest
	{
	}
}
