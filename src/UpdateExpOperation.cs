/*
 * A machine view step that pushes the user's experience and turbo spin value to the current slot
 * machine UI, if there is one, and finishes at once.
 */
using System.Collections;

public class UpdateExpOperation : MachineViewOperation
{
	public UpdateExpOperation(SimpleMachineView view)
		: base(view)
	{
	}

	protected override IEnumerator Process()
	{
		BaseMachineSpecificUI ui = View.Root.UI.CurrentSlotMachineUI;
		if (ui != null)
		{
			ui.UpdateExp(UserManager.Instance.User.Exp, UserManager.Instance.User.TurboSpin);
		}
		yield break;
	}
}
