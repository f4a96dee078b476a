using UnityEngine;

/// <summary>
/// Resets the full win amount, unlike the minimal variant. This runs on completion or skip.
/// </summary>
public class ResetWinAmountOperation : MachineOperation
{
    public ResetWinAmountOperation(SimpleMachineFeature view)
    {
        View = view;
    }

    public SimpleMachineFeature View
    {
        get; set;
    } // View

    /// <summary>
    /// Resets the win amount label when completed or skipped
    /// </summary>
    protected override void OnSkippedOrCompleted()
    {
        View.Root.UI.CurrentSlotMachineUI.ResetWinAmount();
    }
}
