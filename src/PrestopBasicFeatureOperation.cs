/*
 * Gives the active bonus machine event a hook before the reels stop, under the same checks: a last
 * spin must exist, and the win must not be more than 20 times the spin cost. The event is called
 * without waiting, and the operation completes at once.
 */
using System.Collections;
using Engine;
using UnityEngine;

public class PrestopBasicFeatureOperation : MachineViewOperation
{
    private Spin LastSpin { get; set; }

    public PrestopBasicFeatureOperation(SimpleMachineView view, Spin lastSpin) : base(view)
    {
        Skippable = false;
        SkipBlock = true;
        AutoComplete = true;

        LastSpin = lastSpin;
    }

    protected override IEnumerator Process()
    {
        if (LastSpin == null)
        {
            Complete();
            yield break;
        }

        double creditAmount = View.LastSpinResult.Spin.GetCreditsAwarded();
        // For example, 180 credits on a cost of 10 gives 18, so the hook runs.
        if ((creditAmount / LastSpin.Result.SpinCost.Count) > 20)
        {
            Complete();
            yield break;
        }

        var featureModifier = GameEventManager.Instance.GetActiveBonusMachineEvent(View.Machine.Config.Name, View.LastSpinResult.IsPrimaryMachine);

        if (featureModifier != null)
        {
            featureModifier.PrestopBonusFeature(View, LastSpin);
        }

        Complete();
    }
}
