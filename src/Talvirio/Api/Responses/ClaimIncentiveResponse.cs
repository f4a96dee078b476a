namespace Talvirio.Api.Responses
{
	public class ClaimIncentiveResponse : ITalvirioResponse
	{
	}
}
