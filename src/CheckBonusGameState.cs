/*
 * Decides what follows a finished spin and its animations, awards a progressive jackpot, and holds
 * the machine until the view says a wait is over. CheckBonusGameState reads the spin's winnings
 * and the user's Bonus and FreeSpin resources. It may raise a free-spin or bonus round on the view
 * and move to a WaitGameState that leads to AwardWinningsGameState, or it goes straight to
 * AwardWinningsGameState. AwardJackpotGameState runs the jackpot display through a chain of view
 * callbacks, and each of its paths ends in AwardWinningsGameState. WaitGameState keeps its target
 * state until the view raises OnWaitComplete.
 */
using UnityEngine;
using System;
using Engine;

public class CheckBonusGameState : SlotsGameState
{
    public CheckBonusGameState() : base()
    {
    }

    // Entered once the spin's animations have played: the bonus or free spins that it won start, else its winnings are awarded.
    public override void EnterState()
    {
        base.EnterState();
        // Runs the check directly rather than from a view event. The fallback below runs only if
        // the state still reports Active afterwards. That covers a trade payout whose reward type
        // is neither FreeSpin nor Bonus, and spins that started nothing.
        View_OnAnimationComplete();
        if (Active)
        {
            StateMachine.TransitionTo(new AwardWinningsGameState());
        }
    }

    private void View_OnAnimationComplete()
    {
        // Ignores calls made after this state has been left.
        if (!Active)
        {
            return;
        }

        Debug.Log("BONUS ANIMATION COMPLETE");

        // If we have a trade payout with a non-zero quantity, advance to the next state.
        TradeSource ts = LastSpin.Result.Winnings.Find(w => w is TradeSource) as TradeSource;
        // Both the source and the result entries must be present. The branch is chosen by the
        // result's reward type, while the free-spin view call gets the source's reward type. Any
        // other reward type makes no transition here.
        TradeResult tr = LastSpin.Result.Winnings.Find(w => w is TradeResult) as TradeResult;
        if (ts != null && tr != null)
        {
            if (tr.Payout.RewardType == "FreeSpin")
            {
                (StateMachine as SlotsStateMachine).View.RaiseFreeSpin(ts.Payout.RewardType);
                StateMachine.TransitionTo(new WaitGameState(new AwardWinningsGameState()));
            }
            else if (tr.Payout.RewardType == "Bonus")
            {
                (StateMachine as SlotsStateMachine).View.RaiseBonusRound();
                StateMachine.TransitionTo(new WaitGameState(new AwardWinningsGameState()));
            }
        }
        else if (User.GetResource("Bonus").Count > 0)
        {
            (StateMachine as SlotsStateMachine).View.RaiseBonusRound();
            StateMachine.TransitionTo(new WaitGameState(new AwardWinningsGameState()));
        }
        else if (!(StateMachine is AutoSpinSlotsStateMachine) && User.GetResource("FreeSpin").Count > 0)
        {
            // Free spins are announced and started only outside auto-spin. Under
            // AutoSpinSlotsStateMachine this branch is skipped, and EnterState awards winnings
            // instead. The count is cast to int before it goes into the notice text.
            GameLogic.UI.UpdateLargeNotif((int)User.GetResource("FreeSpin").Count + " Free Power Spins!");
            (StateMachine as SlotsStateMachine).View.RaiseFreeSpin(null);
            StateMachine.TransitionTo(new WaitGameState(new AwardWinningsGameState()));
        }
    }
}

public class AwardJackpotGameState : SlotsGameState
{
    /// <summary>
    /// Jackpot entry from the spin's winnings; its Payout.Amount is the part of the award shown
    /// draining from the jackpot display.
    /// </summary>
    private readonly WinningProgressiveJackpot m_jackpotWinning;

    public AwardJackpotGameState(WinningProgressiveJackpot jackpotWinning)
    {
        m_jackpotWinning = jackpotWinning;
    }

    public override void EnterState()
    {
        base.EnterState();

        // Without a machine UI there is nothing to animate, so the state goes straight to the
        // normal award.
        if (GameLogic != null && GameLogic.UI != null && GameLogic.UI.CurrentSlotMachineUI != null)
        {
            BaseMachineSpecificUI machineUI = GameLogic.UI.CurrentSlotMachineUI;
            machineUI.ShowProgressiveJackpotWin(() =>
            {
                if (machineUI != null)
                {
                    JackpotVisualConfig config = PlatformConstants.GetConfig<JackpotVisualConfig>();
                    // Seconds shared by the credit count, the win count and the jackpot drain; 10
                    // when no JackpotVisualConfig is available.
                    int jackpotDrainTime =  (config != null) ? config.JackpotDrainTime : 10;

                    // Counts credits toward the user's balance minus the non-jackpot part of this
                    // spin's award. With 1000 credits, 300 awarded and a 200 jackpot, the display
                    // targets 1000 - (300 - 200) = 900.
                    machineUI.UpdateCreditsManual(
                        UserManager.Instance.User.Credits - (LastSpin.GetCreditsAwarded() - m_jackpotWinning.Payout.Amount),
                        jackpotDrainTime,
                        false);
                    machineUI.UpdateWin(m_jackpotWinning.Payout.Amount, true, false, jackpotDrainTime);
                    machineUI.DrainJackpot(jackpotDrainTime, () =>
                    {
                        if (GameLogic != null && GameLogic.CurrentSlotMachine != null && GameLogic.CurrentSlotMachine.Config != null)
                        {
                            // After the drain, the user's GrandJackpot for this machine's name is
                            // reset, but only when the machine config can be read.
                            UserManager.Instance.User.ResetJackpot(GameLogic.CurrentSlotMachine.Config.Name, "GrandJackpot");
                        }

                        if (machineUI != null)
                        {
                            machineUI.CompleteUpdateCredits();
                            machineUI.ResetProgressiveJackpotWin(() =>
                            {
                                StateMachine.TransitionTo(new AwardWinningsGameState());
                            });
                        }
                        else
                        {
                            StateMachine.TransitionTo(new AwardWinningsGameState());
                        }
                    });
                }
                else
                {
                    StateMachine.TransitionTo(new AwardWinningsGameState());
                }
            });
        }
        else
        {
            StateMachine.TransitionTo(new AwardWinningsGameState());
        }
    }
}

// This state just waits for a wait complete, then transitions to a specific target state.
// The idea here is that this state will only be entered from an animation, or other state
// that doesn't already have a dedicated target transition state.

public class WaitGameState : SlotsGameState
{
    /// <summary>
    /// State entered once the view's wait completes; set at construction.
    /// </summary>
    private SlotsGameState Next;

    public WaitGameState(SlotsGameState next) : base()
    {
        Next = next;
    }

    public override void EnterState()
    {
        base.EnterState();

        // Subscribes on entry, so the wait counts only while this state is current.
        View.OnWaitComplete += StateMachine_OnWaitComplete;
    }

    private void StateMachine_OnWaitComplete(object sender, EventArgs e)
    {
        // Unsubscribing before the transition makes the handler run once, so a later
        // OnWaitComplete cannot move the machine to Next again.
        View.OnWaitComplete -= StateMachine_OnWaitComplete;

        StateMachine.TransitionTo(Next);
    }
}
