namespace Engine.Machine
{
	public class LobbyWheelMachine
	{
	}
}
