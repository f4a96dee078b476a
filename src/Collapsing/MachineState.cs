namespace Collapsing
{
	public class MachineState
	{
	}
}
