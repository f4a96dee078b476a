/*
 * Builds and plays the animations shown between the reels stopping and the bonus check.
 * PreBonusCheckAnimationState collects resource-grant animations for symbols visible on the reels,
 * a closing delay and a progress-meter animation. It hands that list to
 * PlayPreBonusCheckAnimationGameState, or goes to CheckBonusGameState when the list is empty.
 * PlayPreBonusCheckAnimationGameState plays the head of the shared list. Each time that finishes,
 * it creates a new instance of itself with the same list, until nothing unplayed remains. Looping
 * animations are moved to the back of the list rather than dropped.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Engine;

public class PreBonusCheckAnimationState : SlotsGameState
{
    public PreBonusCheckAnimationState() : base()
    {

    }

    public override void EnterState()
    {
        base.EnterState();
        float maxDuration = 0.0f;

        List<SlotAnimation> animations = BuildAnimations();
        if (animations.Count > 0)
        {
            // The transition is made before the lock time is summed. The spin button is locked for
            // the sum of every animation's UILockTime, including the trailing delay.
            StateMachine.TransitionTo(new PlayPreBonusCheckAnimationGameState(animations));
            foreach (var animation in animations)
            {
                maxDuration += animation.UILockTime;
            }

            GameLogic.LockSpinButton(maxDuration);
        }
        else
        {
            StateMachine.TransitionTo(new CheckBonusGameState());
        }

        // Push update achievements event.
        MachineEventManager.Instance.SpinWin(View.Config.Name, LastSpin.Result, false);
    }

    // Vend all of our pre-bonus check animations.
    public List<SlotAnimation> BuildAnimations()
    {
        List<SlotAnimation> animations = new List<SlotAnimation>();

        for (int i = 0; i < View.Reels.Count; i++)
        {
            var resourceGrantSymbols = View.Reels[i].ResourceGrantSymbols;
            // ResourceGrantSymbols is indexed by strip position; null means this reel has no
            // grants.
            if (resourceGrantSymbols == null)
                continue;
            for (int j = 0; j < SlotMachine.Config.VisibleSymbolsPerReel; j++)
            {
                // Row j of the visible window maps to strip entry FinalPositions + j, wrapping.
                // Final position 18 on a 20-entry strip gives entries 18, 19 and 0 for three
                // visible rows.
                int symbolOffsetIndex = (LastSpin.Result.FinalPositions[i] + j) % SlotMachine.Config.Layout[i].Count;
                Resource r = resourceGrantSymbols[symbolOffsetIndex];
                if (r != null)
                {
                    animations.Add(new ResouceGrantAnimation {
                        Resource = r,
                        ReelIndex = i,
                        ReelPos = j
                    });
                }
            }

        }

        if (animations.Count > 0)
        {
            // A 1 second delay follows the grants, only when at least one grant was found.
            animations.Add(new DelayAnimation(1.0f, true));
        }

        if (GameLogic.InMachineProgressionEnabled)
        {
            // Added whenever the spin's winnings include the progress meter's resource, whether or
            // not any grants were found above.
            if (LastSpin.AllWinnings().Exists(r => r.Name == GameLogic.ProgressMeter.NamespacedResource))
            {
                animations.Add(
                    new BonusFragmentGrantedAnimation(GameLogic.ProgressMeter.StepAnimationTime));
            }
        }

        return animations;
    }
}

public class PlayPreBonusCheckAnimationGameState : SlotsGameState
{
    /// <summary>
    /// Shared with later instances of this state; the head is the animation this instance plays.
    /// </summary>
    private List<SlotAnimation> Animations;
    /// <summary>
    /// Set when the next state is another instance of this class, so ExitState leaves the view's
    /// animations running.
    /// </summary>
    private bool NextStateIsAnimation;

    public PlayPreBonusCheckAnimationGameState(List<SlotAnimation> anims)
    {
        Animations = anims;
    }

    public override void EnterState()
    {
        // Secondary UI is enabled only when no queued animation blocks it and no melting wild buff
        // is active for this machine and bet resource; ExitState turns it off again.
        bool needSuppressUI = false;

        foreach (var anim in Animations)
        {
            if (anim.BlockSecondaryUI)
            {
                needSuppressUI = true;
                break;
            }
        }

        // If we have a melting wild buff active, suppresss the UI.
        bool mwActive =
            UserManager.Instance.User.BuffManager.HasActiveMeltingWild(
                SlotMachine.Config.Name,
                SlotMachine.Config.BetResource,
                false);
        if (mwActive)
            needSuppressUI = true;

        if (!needSuppressUI)
            GameLogic.SecondaryUIEnabled = true;

        base.EnterState();

        if (Animations.Count > 0)
        {
            SlotAnimation curAnim = Animations[0];
            // Marked before playing, so a looping animation moved to the back counts as played
            // when it comes round again.
            curAnim.RanOnce = true;
            if (curAnim.UILockTime > 0)
            {
                View.DragModeEnabled = false;
            }
            else
            {
                View.DragModeEnabled = true;
            }
            // A non-negative duration, zero included, finishes on a timer; a negative one waits
            // for the view's OnAnimationComplete.
            if (curAnim.Duration >= 0)
            {
                // Wait for the total duration, then proceed.
                View.AddTimerEntry(curAnim.Duration, CycleAnimation);
            }
            else
            {
                View.OnAnimationComplete += OnAnimationCompleteCycle;
            }
            View.DisplayAnimation(curAnim);
            // The notice is shown only for animations with a non-zero duration and a notice text.
            if (curAnim.Duration != 0.0f && !String.IsNullOrEmpty(curAnim.Notif))
            {
                GameLogic.UI.UpdateNotif(curAnim.Notif);
            }
        }
        else
        {
            View.DragModeEnabled = true;
            // With an empty list, CycleAnimation moves straight to CheckBonusGameState.
            CycleAnimation();
        }
    }

    private void OnAnimationCompleteCycle(object sender, EventArgs e)
    {
        CycleAnimation();
    }

    public override void ExitState()
    {
        GameLogic.SecondaryUIEnabled = false;
        // Unsubscribed on every exit, so a later animation-complete event cannot cycle a state
        // that is no longer current.
        View.OnAnimationComplete -= OnAnimationCompleteCycle;
        if (!NextStateIsAnimation)
        {
            View.StopAnimations(false);
        }
        base.ExitState();
    }

    private void View_OnClearAnimations(object sender, EventArgs e)
    {
        // Drops the current animation, displays every remaining Mandatory one at once, then goes
        // to the bonus check.
        Animations.RemoveAt(0);
        foreach (var animation in Animations)
        {
            if (animation.Mandatory)
            {
                View.DisplayAnimation(animation);
            }
        }

        StateMachine.TransitionTo(new CheckBonusGameState());
    }

    public void CycleAnimation()
    {
        // Ignores timer or event callbacks that arrive after the state has been left.
        if (Active)
        {
            if (Animations.Count > 0) {
                SlotAnimation anim = Animations[0];
                Animations.Remove(anim);
                // Example: with [A looping, B], A is played and the list becomes [B, A]. B has not
                // run, so a new state plays it, leaving [A]. A has already run, so the next cycle
                // goes to CheckBonusGameState.
                if (anim.CanLoop)
                    Animations.Add(anim);
            }

            if (Animations.Count == 0)
            {
                StateMachine.TransitionTo(new CheckBonusGameState());
            }
            else if (!HasUnplayedAnimations())
            {
                StateMachine.TransitionTo(new CheckBonusGameState());
            }
            else
            {
                NextStateIsAnimation = true;
                StateMachine.TransitionTo(new PlayPreBonusCheckAnimationGameState(Animations));
            }
        }
    }

    private bool HasUnplayedAnimations()
    {
        // True while any remaining animation has not been marked RanOnce.
        return (Animations.Find(a => { return !a.RanOnce; }) != null);
    }
}
