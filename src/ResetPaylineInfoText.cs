/*
 * Puts the payline text back to the default info description on classic machines. It does nothing
 * on other UIs or when no bottom UI override is set.
 */
using System.Collections;
using Assets.SlotMachineLogic;
using UnityEngine;

public class ResetPaylineInfoText : MachineViewOperation
{
    public ResetPaylineInfoText(SimpleMachineView view) : base(view)
    {
        Skippable = false;
    }

    /// <summary>
    /// Processes the reset
    /// </summary>
    protected override IEnumerator Process()
    {
        if (View.Root.UI.CurrentSlotMachineUI is ClassicMachineSpecificUI)
        {
            ClassicMachineSpecificUI classicUI = (ClassicMachineSpecificUI)View.Root.UI.CurrentSlotMachineUI;
            // The override is optional, and without it there is no default text to restore.
            if (classicUI.BottomUIOverride != null)
            {
                View.UpdatePaylineText(classicUI.BottomUIOverride.m_defaultInfoDesc);
            }
        }
        yield break;
    }

}
