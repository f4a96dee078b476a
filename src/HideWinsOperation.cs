using System.Collections;
using UnityEngine;

public class HideWinsOperation : MachineViewOperation
{
	private const float DelaySeconds = 0.25f;

	public HideWinsOperation(SimpleMachineView view, bool resetWin)
		: base(view)
	{
		ResetWin = resetWin;
	}

	public bool ResetWin { get; private set; }

	// Hide a moment later, in the background: the last win stays in view while the next spin starts.
	public bool Delayed
	{
		get { return RunInBackground; }
		set { RunInBackground = value; }
	}

	protected override IEnumerator Process()
	{
		if (Delayed)
		{
			yield return new WaitForSeconds(DelaySeconds);
		}
		View.KillSymbolTintTweens();
		if (View.Paylines != null)
		{
			View.Paylines.HideAllLines();
		}
		if (View.PaylineBoardDimmer != null)
		{
			View.PaylineBoardDimmer.SetActive(false);
		}
		View.UpdatePaylineText(string.Empty);
		BaseMachineSpecificUI ui = View.Root.UI.CurrentSlotMachineUI;
		ui.CompleteUpdateWin();
		// A secondary machine's (free spins') wins add up to the summary's amount: they are reset when it is entered, not after each spin.
		if (ResetWin && !View.IsSecondaryMachine())
		{
			ui.ResetWinAmount();
		}
	}
}
