namespace Talvirio.Api.Requests
{
	public class GetMarqueeRewardsRequest : ITalvirioRequest
	{
	}
}
