namespace Talvirio.Api.Requests
{
	public class RocketUserLoadRequest : ITalvirioRequest
	{
	}
}
