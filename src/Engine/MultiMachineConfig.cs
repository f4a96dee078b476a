namespace Engine
{
	public class MultiMachineConfig
	{
	}
}
