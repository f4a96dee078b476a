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
			// The auto spins go on while the button shows them (the machine root turns them off for each spin and on again after it).
			ClassicMachineSpecificUI classic = View.Root.UI.CurrentSlotMachineUI as ClassicMachineSpecificUI;
			bool autospin = View.Root.AutoSpinning || classic != null && classic.SpinImageButton != null && classic.SpinImageButton.State == (int)ClassicSpinButtonUI.States.Autospin;
			View.Root.UI.CurrentSlotMachineUI.SetSpinButtonState(autospin ? "autospin" : "default");
		}
		yield break;
	}
}
