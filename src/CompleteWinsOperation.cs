/// <summary>
/// A skippable machine view operation that, whether skipped or run to the end, tells the current
/// slot UI to complete its win update and then calls LastWinBoxLastPaid on it.
/// </summary>
public class CompleteWinsOperation : MachineViewOperation
{
	public CompleteWinsOperation(SimpleMachineView view)
		: base(view)
	{
		Skippable = true;
	}

	protected override void OnSkippedOrCompleted()
	{
		BaseMachineSpecificUI ui = View.Root.UI.CurrentSlotMachineUI;
		ui.CompleteUpdateWin();
		ui.LastWinBoxLastPaid();
	}
}
