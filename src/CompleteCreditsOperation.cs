/// <summary>
/// Finishes the slot machine UI's credit update when the operation is skipped or completes.
/// </summary>
public class CompleteCreditsOperation : MachineViewOperation
{
	public CompleteCreditsOperation(SimpleMachineView view)
		: base(view)
	{
		base.Skippable = true;
	}

	protected override void OnSkippedOrCompleted()
	{
		base.View.Root.UI.CurrentSlotMachineUI.CompleteUpdateCredits();
	}
}
