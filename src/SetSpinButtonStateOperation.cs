/*
 * Blocks or unblocks the spin button and sets its displayed state. The blocker object is toggled
 * in Process, but only for classic and mission UIs that have one. When the operation is skipped or
 * completes, the state is stored as the root's button override and applied to the UI. That step
 * runs even when Process never ran.
 */
using System.Collections;
using Assets.SlotMachineLogic;
using UnityEngine;

public class SetSpinButtonStateOperation : MachineOperation
{
    /// <summary>
    /// With the defaults, the override is null, the UI state is "default", the free-spin text is
    /// empty and the button is clickable.
    /// </summary>
    public SetSpinButtonStateOperation(SimpleMachineFeature view, string buttonState = null, string freespinText = "", bool isClickable = true)
    {
        View = view;
        State = buttonState;
        FreeSpinText = freespinText;
        IsClickable = isClickable;
    }

    private string State
    {
        get; set;
    }

    private string FreeSpinText
    {
        get; set;
    }

    private SimpleMachineFeature View
    {
        get; set;
    }

    private bool IsClickable
    {
        get; set;
    }

    protected override IEnumerator Process()
    {
        if (View.Root.UI.CurrentSlotMachineUI is ClassicMachineSpecificUI)
        {
            ClassicMachineSpecificUI classicUI = View.Root.UI.CurrentSlotMachineUI as ClassicMachineSpecificUI;
            if (classicUI.SpinButtonBlocker != null)
            {
                // The blocker is active when the button should not be clickable, so IsClickable
                // false shows it.
                classicUI.SpinButtonBlocker.SetActive(!IsClickable);
            }
        }
        else if (View.Root.UI.CurrentSlotMachineUI is MissionMachineSpecificUI)
        {
            MissionMachineSpecificUI missionUI = View.Root.UI.CurrentSlotMachineUI as MissionMachineSpecificUI;

            if (missionUI.SpinButtonBlocker != null)
            {
                missionUI.SpinButtonBlocker.SetActive(!IsClickable);
            }
        }
        yield break;
    }

    protected override void OnSkippedOrCompleted()
    {
        View.Root.ButtonStateOverride = State;
        // The override keeps the raw State, which may be null, while the UI gets "default" in its
        // place.
        View.Root.UI.CurrentSlotMachineUI.SetSpinButtonState(State ?? "default", FreeSpinText);
    }
}
