/*
 * May show the rate-app dialog after a winning spin. It divides credits won by the bet, and asks
 * RateAppDialogV2 whether that multiplier allows showing. The dialog is never shown on an
 * HourlyMachineSpecificUI. When the dialog is shown, the operation stays open until it closes.
 * When it closes, a roll-up sound plays and the credit display is refreshed.
 */
using System.Collections;
using Engine;
using UnityEngine;

public class RateAppOnSpinResultOperation : MachineViewOperation
{
    public RateAppOnSpinResultOperation(SimpleMachineView view, Engine.User user) : base(view)
    {
        Skippable = false;
        AutoComplete = false;
        User = user;
    }

    #region Implementation
    private Engine.User User;
    private RateAppDialogV2 RateAppDialog;
    #endregion

    /// <summary>
    /// Processes the rate app
    /// </summary>
    protected override IEnumerator Process()
    {
        double creditsWin = View.LastSpinResult.Spin.GetCreditsAwarded();
        double totalBetAmount = View.LastSpinResult.Spin.BetAmount;

        // Returning here for a zero or negative bet keeps the division below from dividing by
        // zero.
        if (totalBetAmount <= 0)
        {
            Complete();
            yield break;
        }

        // For example, a 5000-credit win on a 100 bet gives a multiplier of 50.
        double multiplier = creditsWin / totalBetAmount;

        bool showRateApp = RateAppDialogV2.CanShowFromMultiplier(multiplier);
        if (showRateApp && !(View.Root.UI.CurrentSlotMachineUI is HourlyMachineSpecificUI)) // if the win is high enough based on chance
        {
            RateAppDialog = View.Root.UI.DialogManager.CreateAndQueueDialog<RateAppDialogV2>("RateAppDialog_Step1", false, "DialogPrefabs/");
            // The credit refresh is tied to the dialog closing, so the displayed balance updates
            // once the dialog is out of the way.
            RateAppDialog.OnClose += () =>
            {
                SlotsAudioManager.Instance.Play(Resources.Load("Audio/CreditsRollUp") as AudioClip, 1f, 0, -1, null);
                View.Root.UI.CurrentSlotMachineUI.UpdateCredits(User.Credits, false, false);
            };

            RateAppDialog.OnDialogClosed += OnDialogClosed;
        }
        else
        {
            Complete();
        }
    }

    /// <summary>
    /// The handler detaches itself after completing, so a later close event on the same dialog does
    /// not call Complete again.
    /// </summary>
    protected void OnDialogClosed()
    {
        Complete();
        RateAppDialog.OnDialogClosed -= OnDialogClosed;
    }
}
