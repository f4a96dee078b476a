namespace Engine
{
	public class PachinkoReward
	{
	}
}
