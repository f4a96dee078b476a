namespace Engine
{
	public class RacingFeature
	{
	}
}
