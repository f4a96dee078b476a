namespace Engine
{
	public class LobbyItem
	{
	}
}
