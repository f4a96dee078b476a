namespace Engine
{
	public class PyramidProgressiveMachine
	{
	}
}
