namespace Engine
{
	public class MegaWheelBonusMachine : ISlotMachine
	{
	}
}
