using System.Collections;
using UnityEngine;

/// <summary>
/// This operation is skippable.
/// </summary>
public class RemoveOnQueueEmptyOperation : MachineViewOperation
{
    public RemoveOnQueueEmptyOperation(SimpleMachineView view, SimpleMachineFeature bonusMachine) : base(view)
    {
        Skippable = true;
        BonusMachine = bonusMachine;
    }

    private SimpleMachineFeature BonusMachine { get; set; }

    /// <summary>
    /// Marks the bonus machine for removal once the queue is empty
    /// </summary>
    protected override IEnumerator Process()
    {
        // process the operation
        if (BonusMachine is PreFSWheelMachine)
        {
            (BonusMachine as PreFSWheelMachine).RemoveOnQueueEmpty();
        }
        // Yields one frame after flagging.
        yield return null;
    }
}
