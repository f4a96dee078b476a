/*
 * Shows the weekly leaderboard jackpot result and pays it out. Init fills the player card and the
 * prize label from the last leaderboard period, then plays a sound and logs the view. Clicking OK
 * claims every claim whose id contains "jackpot" and credits their sum, unless the sum is over
 * 100,000,000. It then queues the leaderboard summary dialog with the same data and closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

public class LeadersJackpotDialog : DialogView
{
    public tk2dUIItem OKButton;
    public LeadersPlayerCard Rank1;
    public tk2dTextMesh Prize;
    public tk2dSprite DefaultIcon;
    public AudioClip dialogaudio;

    RTTournaments.WeeklyLeaderboardData LeadersData;

    void Awake()
    {
        if(OKButton != null)
        {
            OKButton.OnClick += OkButton_OnClick;
        }
    }

    public void Init(RTTournaments.WeeklyLeaderboardData data)
    {
        LeadersData = data;

        if(Rank1 != null)
        {
            // The card shows the current player from the tournament manager with the last period's
            // score.
            Rank1.SetInfo(new Engine.TournamentPlayer()
                {
                    FacebookId = RTTournamentManager.Instance.FBId,
                    Name = RTTournamentManager.Instance.PlayerName,
                }, 0, 0, LeadersData.Last.PlayerScore);

            // The default icon is hidden only when a Facebook id is set.
            if(!string.IsNullOrEmpty(RTTournamentManager.Instance.FBId) && DefaultIcon != null && DefaultIcon.gameObject != null)
            {
                DefaultIcon.gameObject.SetActive(false);
            }
        }

        if(Prize != null)
        {
            // "{0:n0}" adds group separators and no decimals, so 1234567 shows as "1,234,567"
            // under an English culture.
            Prize.text = string.Format("{0:n0}", LeadersData.Last.JackpotPrize);
        }

        var btn = OKButton.GetComponent<GenericButton>();
        if(btn != null)
        {
            btn.ButtonText = "COLLECT";
        }

        SlotsAudioManager.Instance.Play(dialogaudio);
        StatsManager.Instance.LogEvent("weeklyleaderDialogView", new Dictionary<string, object>{ { "source", "LeadersJackpotDialog"} });
    }

    void OkButton_OnClick()
    {
        //claim your jackpot prize
        long total = 0;
        // Each matching claim is sent through ClaimReward as it is added to the total, before the
        // total is compared with the limit.
        foreach(var claim in LeadersData.Last.Claims)
        {
            // Jackpot Rewards
            if(claim.Id.Contains("jackpot"))
            {
                RTTournamentManager.Instance.ClaimReward(claim.Id);
                total += claim.Amount;
            }
        }

        // Totals above 100,000,000 are only logged. No credits are added, nothing is saved and no
        // claim date is recorded.
        if(total > 100000000)
        {
            StatsManager.Instance.LogEvent("weeklyleaderPrizeTooLarge", new Dictionary<string, object>{ { "source", "jackpot" }, { "amount", total } });
        }
        else
        {
            var resource = new Engine.Resource{ Name = "Credits", Count = total };
            UserManager.Instance.User.UpdateResource(resource);
            UserManager.Instance.Save(true);
            // Records the period's stop time under "LeadersJackpotClaimed", after the save.
            UserManager.Instance.User.SetDate("LeadersJackpotClaimed", LeadersData.Last.StopTime);
            StatsManager.Instance.LogEvent("weeklyleaderPrizeCollect", new Dictionary<string, object>{ { "source", "jackpot" }, { "amount", total } });
            StatsManager.Instance.LogEvent("economyCreditInflow", new Dictionary<string, object>{{"source", "LeadersJackpotDialog"}}, false, 0L, true, total);
        }
        UILogic logic =(UILogic) FindObjectOfType(typeof(UILogic));
        if(logic != null)
        {
            // The summary dialog is queued whichever branch ran, and before this dialog closes.
            var leadersSummaryDialog = logic.DialogManager.CreateDialog<LeadersSummaryDialog>("LeadersSummaryDialog");
            leadersSummaryDialog.Init(LeadersData);
            logic.DialogManager.Queue(leadersSummaryDialog);
        }

        Close();
    }
}
