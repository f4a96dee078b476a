namespace Engine
{
	public class TripleWheelResult
	{
	}
}
