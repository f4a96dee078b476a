/*
 * Plays the jackpot sound, if the root has a sound player, and asks the slot UI to show the
 * progressive jackpot win, passing Complete as its callback. Skipping is disabled and
 * auto-completion is turned off.
 */
using System.Collections;

public class ShowProgressiveJackpotWinDialogOperation : MachineViewOperation
{
	public ShowProgressiveJackpotWinDialogOperation(SimpleMachineView view)
		: base(view)
	{
		Skippable = false;
		SkipBlock = true;
		AutoComplete = false;
	}

	protected override IEnumerator Process()
	{
		if (View.Root.Sound != null)
		{
			View.Root.Sound.Play(Sound.Jackpot, true, 0);
		}
		View.Root.UI.CurrentSlotMachineUI.ShowProgressiveJackpotWin(Complete);
		yield break;
	}
}
