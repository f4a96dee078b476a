using System.Collections;
using UnityEngine;

public class HideWinsOperation : MachineViewOperation
{
	private const float DelaySeconds = 0.25f;

	// keepWin: the win amount stays in view (a bottom bar's last win, after its win animation); else it goes back to 0
	// (a new spin).
	public HideWinsOperation(SimpleMachineView view, bool keepWin)
		: base(view)
	{
		KeepWin = keepWin;
	}

	public bool KeepWin { get; private set; }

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
		if (!KeepWin)
		{
			ui.ResetWinAmount();
		}
	}
}
