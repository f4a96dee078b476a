namespace Engine
{
	public class ProgressiveJackpotConfig
	{
	}
}
