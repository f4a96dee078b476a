namespace Talvirio.Api.Parameters
{
	public class LinkIncentive
	{
	}
}
