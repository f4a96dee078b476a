namespace Talvirio.Api.Responses
{
	public class MarqueeRewardsResponse : ITalvirioResponse
	{
	}
}
