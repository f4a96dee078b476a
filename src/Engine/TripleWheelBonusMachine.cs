namespace Engine
{
	public class TripleWheelBonusMachine
	{
	}
}
