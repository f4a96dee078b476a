using System.Linq;
using Wellezo.Economy;

// A challenge's title and its progress as a share of its next goal.
public class ChallengeToasterViewV2 : ToasterView
{
	public tk2dTextMesh ProgressText;

	public void InitToaster(Challenge challenge, double currentProgress)
	{
		double goal = challenge.Goals.Where(g => g >= currentProgress).DefaultIfEmpty(challenge.Goals.LastOrDefault()).First();
		if (TitleText != null)
		{
			TitleText.text = challenge.Title;
			TitleText.Commit();
		}
		if (ProgressText != null)
		{
			ProgressText.text = goal > 0 ? (int)System.Math.Min(100, 100 * currentProgress / goal) + "%" : "100%";
			ProgressText.Commit();
		}
	}
}
