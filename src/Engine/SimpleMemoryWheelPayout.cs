namespace Engine
{
	public class SimpleMemoryWheelPayout
	{
	}
}
