/*
 * Plays the active bonus machine event's lose effect after a spin. It finishes early when there is
 * no last spin or when the win is more than 20 times the spin cost. Otherwise it hands the view
 * and spin to the event and waits for the event's LoseAnimationTime before completing.
 */
using System;
using System.Collections;
using Assets.SlotMachineLogic;
using Engine;
using UnityEngine;

public class LoseBasicFeatureOperation : MachineViewOperation
{
    private Engine.Spin LastSpin { get; set; }

    public LoseBasicFeatureOperation(SimpleMachineView view, Engine.Spin lastSpin) : base(view)
    {
        Skippable = false;
        SkipBlock = true;
        AutoComplete = true;

        LastSpin = lastSpin;
    }

    // Plays the secondary feature bonus 
    protected override IEnumerator Process()
    {
        if (LastSpin == null)
        {
            Complete();
            yield break;
        }

        //Only Display Effect on High Enough Wins
        double creditAmount = View.LastSpinResult.Spin.GetCreditsAwarded();
        // The numerator comes from the view's last result and the denominator from the spin passed
        // in. For example, 500 credits won on a spin cost of 20 gives 25, which skips the effect;
        // 300 credits gives 15, which plays it.
        if ((creditAmount / LastSpin.Result.SpinCost.Count) > 20)
        {
            Complete();
            yield break;
        }

        var featureModifier = GameEventManager.Instance.GetActiveBonusMachineEvent(View.Machine.Config.Name, View.LastSpinResult.IsPrimaryMachine);
        if (featureModifier != null)
        {
            featureModifier.LoseBonusFeature(View, LastSpin);

            // The wait length comes from the event, so the operation holds the queue for exactly
            // as long as that event says its animation runs.
            float wait = featureModifier.LoseAnimationTime;
            yield return new WaitForSeconds(wait);
        }

        Complete();
    }
}
