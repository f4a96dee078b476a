namespace Talvirio.Api.Requests
{
	public class RocketGetRequest : ITalvirioRequest
	{
	}
}
