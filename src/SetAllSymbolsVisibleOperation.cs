/*
 * Sets every visible symbol on each reel of the view active, then completes within the same run.
 */
using System.Collections;
using Engine;
using UnityEngine;

public class SetAllSymbolsVisibleOperation : MachineViewOperation
{
    public SetAllSymbolsVisibleOperation(SimpleMachineView view) : base(view)
    {
        Skippable = false;
    }

    /// <summary>
    /// Processes the set all symbols state
    /// </summary>
    protected override IEnumerator Process()
    {
        foreach (var reelView in View.Reels)
        {
            reelView.SetAllVisibleSymbolsActive(true);
        }

        Complete();
        yield break;
    }
}
