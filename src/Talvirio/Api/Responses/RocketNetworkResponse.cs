namespace Talvirio.Api.Responses
{
	public class RocketNetworkResponse : ITalvirioResponse
	{
		public enum NetworkId
		{
			EMAIL
		}
	}
}
