namespace Engine
{
	public class TripleWheelConfig
	{
	}
}
