/*
 * Shows drop and hit visual effects for basic bonus features on the primary machine. For each
 * dropped feature it spawns a "_drop_vfx" prefab and fills the next slot of the BasicFeatureUI.
 * Then, unless the win is more than 20 times the spin cost, it spawns a "_hit_vfx" prefab for each
 * feature won. Effects are created under the view's transform and left there.
 */
using System;
using System.Collections;
using Assets.SlotMachineLogic;
using Engine;
using UnityEngine;
using System.Collections.Generic;

public class ShowBasicFeatureOperation : MachineViewOperation
{
    private Engine.Spin LastSpin { get; set; }

    public ShowBasicFeatureOperation(SimpleMachineView view, Engine.Spin lastSpin) : base(view)
    {
        Skippable = false;
        SkipBlock = true;
        AutoComplete = true;

        LastSpin = lastSpin;
    }

    // Makes the feature visible
    protected override IEnumerator Process()
    {
        // The operation also ends here without effects when the result is not from the primary
        // machine or the root has no bottom UI override.
        if (LastSpin == null || !View.LastSpinResult.IsPrimaryMachine || View.Root.BottomUIOverride == null)
        {
            Complete();
            yield break;
        }

        foreach (BasicDropBonusFeature effect in LastSpin.Result.ActiveFeaturesDropped)
        {
            SpawnDropVFX(effect.Key + "_drop_vfx");

            // The feature UI is looked up in the scene on each loop pass, and a missing one only
            // skips the fill.
            BasicFeatureUI bottomUI = UnityEngine.Object.FindObjectOfType<BasicFeatureUI>();

            if (bottomUI != null)
            {
                bottomUI.FillNext();
            }
        }

        //Only Display Effect on High Enough Wins
        double creditAmount = View.LastSpinResult.Spin.GetCreditsAwarded();
        // Drop effects have already been shown by now, so a large win suppresses only the hit
        // effects. For example, 300 credits on a cost of 10 gives 30, so no hit effects appear.
        if ((creditAmount / LastSpin.Result.SpinCost.Count) > 20)
        {
            Complete();
            yield break;
        }

        foreach (BasicDropBonusFeature effect in LastSpin.Result.ActiveFeaturesWon)
        {
            SpawnDropVFX(effect.Key + "_hit_vfx");
        }

        Complete();
    }

    /// <summary>
    /// A missing prefab is ignored, so a feature key without an asset produces no effect and no
    /// error here.
    /// </summary>
    private void SpawnDropVFX(string effectName)
    {
        GameObject dropVfxPrefab = null;
        dropVfxPrefab = View.LoadAsset<GameObject>(effectName);

        if (dropVfxPrefab != null)
        {
            GameObject vfxObject = Util.InstantiateOnParent(dropVfxPrefab, View.transform);
            vfxObject.transform.localPosition = Vector3.zero;
        }
    }
}
