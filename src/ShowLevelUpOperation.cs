/*
 * Shows the level-up dialog when the user has levelled up and waits for it to close before
 * completing. The stats are logged in the constructor, so they are logged even if Process later
 * finds no UILogic. After the dialog opens, level-up rocket cards are granted and an email
 * collection attempt is made.
 */
using System.Collections;
using System.Collections.Generic;
using Engine;
using UnityEngine;

public class ShowLevelUpOperation : MachineViewOperation
{
	private UILogic UI;

	public bool ShouldShow { get; private set; }

	public ShowLevelUpOperation(SimpleMachineView view)
		: base(view)
	{
		base.Skippable = false;
		base.AutoComplete = false;
		ShouldShow = UserManager.Instance.User.CheckLevelUp(false);
		if (ShouldShow)
		{
			TrackLevelUpStats();
		}
	}

	protected override IEnumerator Process()
	{
		UI = UnityEngine.Object.FindObjectOfType<UILogic>();
		User user = UserManager.Instance.User;
		if (!ShouldShow || UI == null)
		{
			Complete();
			yield break;
		}
		// Completion happens only in OnLevelUpDialogClosed, which also unsubscribes so the handler
		// runs only once.
		UI.OnLevelUpDialogClosed += OnLevelUpDialogClosed;
		UI.ShowLevelUpDialog(user.Level, false, 0.0);
		RocketCardManager.Instance.GrantLevelUpRocketCards();
		EmailRequestManager.Instance.AttemptToCollect();
	}

	private void OnLevelUpDialogClosed()
	{
		UI.OnLevelUpDialogClosed -= OnLevelUpDialogClosed;
		Complete();
	}

	private void TrackLevelUpStats()
	{
		User user = UserManager.Instance.User;
		StatsManager.Instance.LogEvent("levelUp", new Dictionary<string, object> { 
		{
			"level",
			user.Level.LevelNum.ToString()
		} }, true, 0L, true, 0.0);
		StatsManager.Instance.Milestone("level_" + user.Level.LevelNum);
		// Heartbeat inflow is recorded only for a positive credit grant.
		if (user.Level.CreditGrant > 0.0)
		{
			StatsManager.Instance.AppendHeartbeatStatsData("Inflow", "levelUp", user.Level.CreditGrant);
		}
	}
}
