/*
 * Plays the active bonus machine event's win feature after a spin, and logs a stats event with the
 * feature name. It completes at once when there is no last spin or when the win is more than 20
 * times the spin cost. Otherwise it waits out the event's WinAnimationTime before completing.
 */
using System;
using System.Collections;
using Assets.SlotMachineLogic;
using Engine;
using UnityEngine;

public class PlayBasicFeatureOperation : MachineViewOperation
{
    private Engine.Spin LastSpin { get; set; }

    public PlayBasicFeatureOperation(SimpleMachineView view, Engine.Spin lastSpin) : base(view)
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

        double creditAmount = View.LastSpinResult.Spin.GetCreditsAwarded();
        // For example, 100 credits on a cost of 10 gives 10, which plays the feature; 250 credits
        // gives 25, which ends the operation with no feature and no stats event.
        if ((creditAmount / LastSpin.Result.SpinCost.Count) > 20)
        {
            Complete();
            yield break;
        }

        var featureModifier = GameEventManager.Instance.GetActiveBonusMachineEvent(View.Machine.Config.Name, View.LastSpinResult.IsPrimaryMachine);

        if (featureModifier != null)
        {
            featureModifier.PlayBonusFeature(View, LastSpin);

            // The log is written only when an event actually played, so the stats count matches
            // the number of plays.
            StatsManager.Instance.LogEvent("playBonusMachineModifier", new System.Collections.Generic.Dictionary<string, object> { { "FeatureName", featureModifier.FeatureName } });

            float wait = featureModifier.WinAnimationTime;
            yield return new WaitForSeconds(wait);
        }

        Complete();
    }
}
