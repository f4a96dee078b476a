/*
 * Shows one challenge's title, target, progress against its goal, reward amount and remaining
 * time, and lets the player collect it once it is completed. Init fills the texts and wires the
 * buttons. Update refreshes the countdown every frame from the stored challenge. Collecting checks
 * completion and redemption again before redeeming and saving, then closes either way.
 */
using System.Collections.Generic;
using Engine;
using Wellezo.Economy;

public class TimedChallengeDialog : DialogView
{
	public tk2dTextMesh TitleText;
	public tk2dTextMesh TargetText;
	public tk2dTextMesh ProgressText;
	public tk2dTextMesh TimeText;
	public tk2dTextMesh RewardText;
	public tk2dUIItem CollectButton;
	public tk2dUIItem CloseButton;

	/// <summary>
	/// Set by Init; UpdateTime shows nothing while it is null.
	/// </summary>
	protected Challenge m_challenge;

	public void Init(Challenge challenge, string source, bool showIntro)
	{
		m_challenge = challenge;
		User user = UserManager.Instance.User;
		ChallengeManager manager = ChallengeManager.Instance;
		// For example, a completed but unredeemed challenge shows the Collect button, and an
		// already redeemed one hides it.
		bool collectable = manager.IsCompleted(challenge) && !manager.IsRedeemed(challenge);
		if (TitleText != null)
		{
			TitleText.text = challenge.Title;
		}
		if (TargetText != null)
		{
			TargetText.text = challenge.Target;
		}
		if (ProgressText != null)
		{
			ProgressText.text = string.Format("{0:n0} / {1:n0}", manager.GetProgress(user, challenge), manager.CalculateGoal(user, challenge));
		}
		if (RewardText != null)
		{
			RewardText.text = string.Format("{0:n0}", manager.CalculateReward(user, challenge).Count);
		}
		if (CollectButton != null)
		{
			CollectButton.gameObject.SetActive(collectable);
			CollectButton.OnClick += CollectButton_OnClick;
		}
		if (CloseButton != null)
		{
			CloseButton.OnClick += Close;
		}
		if (showIntro)
		{
			// Marks this challenge's intro dialog as seen for the user, keyed by the challenge
			// key.
			user.SetFlag(Challenge.DialogSeenKeyPrefix + challenge.Key);
		}
		StatsManager.Instance.LogEvent("challengeDialogView", new Dictionary<string, object> { { "source", source }, { "challenge", challenge.Key }, { "intro", showIntro } });
		UpdateTime();
	}

	private void Update()
	{
		UpdateTime();
	}

	private void UpdateTime()
	{
		if (TimeText != null && m_challenge != null)
		{
			TimeText.text = ChallengeManager.Instance.FormatRemainingTime(m_challenge);
		}
	}

	private void CollectButton_OnClick()
	{
		// Checked again because the state may have changed since Init. A click after redemption
		// only closes the dialog.
		if (ChallengeManager.Instance.IsCompleted(m_challenge) && !ChallengeManager.Instance.IsRedeemed(m_challenge))
		{
			ChallengeManager.Instance.Redeem(UserManager.Instance.User, m_challenge);
			// Saved so the redemption persists.
			UserManager.Instance.Save();
		}
		Close();
	}
}
