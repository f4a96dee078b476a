namespace Talvirio.Api.Requests
{
	public class LinkMarqueeRewardsRequest : ITalvirioRequest
	{
	}
}
