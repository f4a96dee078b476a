namespace Engine
{
	public class MegaWheelConfig
	{
	}
}
