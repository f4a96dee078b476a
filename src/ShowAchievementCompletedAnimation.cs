/*
 * A slot animation that waits for completion and carries an achievement.
 */
using Engine;

public class ShowAchievementCompletedAnimation : SlotAnimation
{
	public ShowAchievementCompletedAnimation()
	{
		WaitForCompletion();
	}

	public Achievement Achievement { get; set; }
}
