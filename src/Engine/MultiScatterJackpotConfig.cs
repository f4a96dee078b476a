namespace Engine
{
	public class MultiScatterJackpotConfig
	{
	}
}
