namespace Talvirio.Api.Requests
{
	public class VerifyApplePurchaseRequest : ITalvirioRequest
	{
	}
}
