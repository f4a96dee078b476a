namespace Engine
{
	public class LevelWithPercentage
	{
	}
}
