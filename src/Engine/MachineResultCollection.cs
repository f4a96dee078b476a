namespace Engine
{
	public class MachineResultCollection
	{
	}
}
