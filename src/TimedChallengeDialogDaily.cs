/*
 * Summarizes the daily challenges. It shows how many repeatable challenges the user has completed
 * against the required number, and each active repeatable challenge's progress in the list of text
 * slots. If the required count is reached when the dialog opens, the daily set is marked completed
 * and the user is saved.
 */
using System.Collections.Generic;
using System.Linq;
using Engine;
using Wellezo.Economy;

public class TimedChallengeDialogDaily : DialogView
{
	public tk2dTextMesh CompletedText;
	public tk2dTextMesh TotalText;
	public List<tk2dTextMesh> ChallengeTexts = new List<tk2dTextMesh>();
	public tk2dUIItem CloseButton;

	public void Init(string source, UILogic ui)
	{
		User user = UserManager.Instance.User;
		ChallengeManager manager = ChallengeManager.Instance;
		int completed = manager.GetCompletedRepeatableChallenges(user);
		int total = GameConfig.Instance.ManagedGameConfig.DailyChallengeRequiredNum;
		// This happens only once. For example, 3 completed with 3 required sets the flag, and
		// later openings skip this step.
		if (completed >= total && !manager.IsDailyChallengesCompleted(user))
		{
			manager.SetDailyChallengesCompleted(user);
			UserManager.Instance.Save();
		}
		if (CompletedText != null)
		{
			CompletedText.text = completed.ToString();
		}
		if (TotalText != null)
		{
			TotalText.text = "/" + total;
		}
		List<Challenge> daily = manager.ActiveChallenges.Where(c => c.Repeatable).ToList();
		// Slots beyond the number of repeatable challenges are hidden. Challenges beyond the
		// number of slots are not shown.
		for (int i = 0; i < ChallengeTexts.Count; i++)
		{
			ChallengeTexts[i].gameObject.SetActive(i < daily.Count);
			if (i < daily.Count)
			{
				ChallengeTexts[i].text = string.Format("{0}  {1:n0} / {2:n0}", daily[i].Title, manager.GetProgress(user, daily[i]), manager.CalculateGoal(user, daily[i]));
			}
		}
		if (CloseButton != null)
		{
			CloseButton.OnClick += Close;
		}
		StatsManager.Instance.LogEvent("dailyChallengeDialogView", new Dictionary<string, object> { { "source", source }, { "completed", completed } });
	}
}
