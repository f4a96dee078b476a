namespace Engine.Machine
{
	public class LobbyWheelResult
	{
	}
}
