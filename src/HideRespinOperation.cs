using System.Collections;

public class HideRespinOperation : MachineViewOperation
{
	public HideRespinOperation(SimpleMachineView view)
		: base(view)
	{
	}

	protected override IEnumerator Process()
	{
		if (!View.Root.Logic.IsInFreeSpin() && string.IsNullOrEmpty(View.Root.ButtonStateOverride) && !View.IsSecondaryMachine())
		{
			View.Root.UI.CurrentSlotMachineUI.SetSpinButtonState(View.Root.AutoSpinning ? "autospin" : "default");
		}
		yield break;
	}
}
