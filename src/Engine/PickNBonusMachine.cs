namespace Engine
{
	public class PickNBonusMachine : ISlotMachine
	{
	}
}
