namespace Engine
{
	public class SlotMachine : ISlotMachine
	{
	}
}
