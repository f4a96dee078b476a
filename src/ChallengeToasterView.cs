/*
 * Fills the toaster's title, the gain over the previous progress, and current progress against a
 * goal, both as text and as a clipped bar.
 */
using System.Linq;
using Wellezo.Economy;

// A challenge's progress after a spin towards its next goal.
public class ChallengeToasterView : ToasterView
{
	public tk2dClippedSprite ProgressBar;
	public tk2dTextMesh ProgressText;

	public void InitBar(Challenge challenge, double prevProgress, double currentProgress)
	{
		// The goal is the first at or above current progress, else the last; e.g. goals 100 and
		// 500 with progress 120 give 500. With no goals it is 0, and the bar is left alone.
		double goal = challenge.Goals.Where(g => g >= currentProgress).DefaultIfEmpty(challenge.Goals.LastOrDefault()).First();
		if (TitleText != null)
		{
			TitleText.text = challenge.Title;
			TitleText.Commit();
		}
		if (DescriptionText != null)
		{
			DescriptionText.text = "+" + Util.CreditFormat(currentProgress - prevProgress);
			DescriptionText.Commit();
		}
		if (ProgressText != null)
		{
			ProgressText.text = Util.CreditFormat(currentProgress) + " / " + Util.CreditFormat(goal);
			ProgressText.Commit();
		}
		if (ProgressBar != null && goal > 0)
		{
			// Clamping to 1 keeps the bar full once progress passes the final goal.
			ProgressBar.ClipRect = new UnityEngine.Rect(0, 0, (float)System.Math.Min(1.0, currentProgress / goal), 1);
		}
	}
}
