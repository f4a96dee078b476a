/*
 * A slot animation that waits for completion and carries an achievement group reward.
 */
using Engine.Config;

public class ShowAchievementTierCompletedAnimation : SlotAnimation
{
	public ShowAchievementTierCompletedAnimation()
	{
		WaitForCompletion();
	}

	public AchievementGroupReward AchievementReward { get; set; }
}
