namespace Talvirio.Api.Requests
{
	public class NetworkConfigRequest : ITalvirioRequest
	{
	}
}
