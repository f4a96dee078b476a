namespace Engine
{
	public class SimpleMemoryWheelBonusMachine : ISlotMachine
	{
	}
}
