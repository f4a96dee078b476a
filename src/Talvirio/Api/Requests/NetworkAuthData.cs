namespace Talvirio.Api.Requests
{
	public class NetworkAuthData
	{
	}
}
