namespace Talvirio.Api.Requests
{
	public class RocketIdentifyRequest : ITalvirioRequest
	{
		public class NetworkData
		{
		}
	}
}
