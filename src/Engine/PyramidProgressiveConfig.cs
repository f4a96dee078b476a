namespace Engine
{
	public class PyramidProgressiveConfig
	{
	}
}
