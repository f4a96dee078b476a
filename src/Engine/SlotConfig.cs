namespace Engine
{
	public class SlotConfig : MachineConfig
	{
	}
}
