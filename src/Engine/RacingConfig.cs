namespace Engine
{
	public class RacingConfig
	{
	}
}
