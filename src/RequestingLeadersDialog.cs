/*
 * Fetches the weekly leaderboard and, on reply, closes and queues the jackpot or the summary
 * dialog. When not connected, Init only calls Connect.
 */
using System;
using System.Linq;
using RTTournaments;

public class RequestingLeadersDialog : DialogView
{
	public tk2dUIItem CloseButton;

	public void Init()
	{
		if (CloseButton != null)
		{
			CloseButton.OnClick += Close;
		}
		// Subscribed before requesting, since RequestWeeklyLeaderboard reads the reply and raises
		// the event itself, so OnReceived may run before Init returns.
		RTTournamentManager.Instance.OnWeeklyLeaderboardReceived += OnReceived;
		if (RTTournamentManager.Instance.IsConnected)
		{
			RTTournamentManager.Instance.RequestWeeklyLeaderboard();
		}
		else
		{
			RTTournamentManager.Instance.Connect();
		}
	}

	public override void Close()
	{
		RTTournamentManager.Instance.OnWeeklyLeaderboardReceived -= OnReceived;
		base.Close();
	}

	private void OnReceived(WeeklyLeaderboardData data)
	{
		Close();
		UILogic ui = FindObjectOfType<UILogic>();
		if (ui == null || data == null)
		{
			return;
		}
		DateTime? claimed = UserManager.Instance.User.GetDate("LeadersJackpotClaimed");
		// Shows the jackpot dialog when a last-board claim Id contains "jackpot" and StopTime
		// differs from the stored claim date; a never-set date counts as different.
		if (data.Last != null && data.Last.Claims.Any(c => c.Id.Contains("jackpot")) && claimed != data.Last.StopTime)
		{
			LeadersJackpotDialog jackpot = ui.DialogManager.CreateDialog<LeadersJackpotDialog>("LeadersJackpotDialog", "DialogPrefabs/");
			jackpot.Init(data);
			ui.DialogManager.Queue(jackpot);
			return;
		}
		LeadersSummaryDialog summary = ui.DialogManager.CreateDialog<LeadersSummaryDialog>("LeadersSummaryDialog", "DialogPrefabs/");
		summary.Init(data);
		ui.DialogManager.Queue(summary);
	}
}
