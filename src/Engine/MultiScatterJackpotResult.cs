namespace Engine
{
	public class MultiScatterJackpotResult
	{
	}
}
