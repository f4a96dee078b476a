namespace Engine.Config
{
	public class AchievementGroupReward
	{
	}
}
