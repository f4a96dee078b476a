namespace Engine.Machine
{
	public class LobbyDailyBonusWheelMachine : LobbyWheelMachine
	{
	}
}
