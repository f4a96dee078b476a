namespace Engine
{
	public class MachineConfig
	{
	}
}
