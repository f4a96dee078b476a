namespace Talvirio.Api
{
	public class NetworkGameData
	{
	}
}
