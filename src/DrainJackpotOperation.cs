/*
 * A non-skippable operation that plays the jackpot sound and asks the slot UI to drain the jackpot
 * over DrainSeconds. The UI is handed Complete as its callback, so the operation finishes when the
 * drain does.
 */
using System.Collections;

public class DrainJackpotOperation : MachineViewOperation
{
	public DrainJackpotOperation(SimpleMachineView view, float drainSeconds)
		: base(view)
	{
		DrainSeconds = drainSeconds;
		Skippable = false;
		SkipBlock = true;
		AutoComplete = false;
	}

	public float DrainSeconds { get; private set; }

	protected override IEnumerator Process()
	{
		if (View.Root.Sound != null)
		{
			View.Root.Sound.Play(Sound.Jackpot, true, 1);
		}
		View.Root.UI.CurrentSlotMachineUI.DrainJackpot(DrainSeconds, Complete);
		yield break;
	}
}
