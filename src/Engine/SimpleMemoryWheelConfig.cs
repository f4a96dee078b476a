namespace Engine
{
	public class SimpleMemoryWheelConfig
	{
	}
}
