namespace Talvirio.Api.Requests
{
	public class ClaimIncentiveRequest : ITalvirioRequest
	{
	}
}
