using System.Collections;

public class ShowReplayWinOperation : MachineViewOperation
{
	public ShowReplayWinOperation(SimpleMachineView view, bool delta, int replays)
		: base(view)
	{
		Delta = delta;
		Replays = replays;
	}

	public bool Delta { get; private set; }
	public int Replays { get; private set; }

	// The spin's credits are paid in equal parts: once for the spin, once for each replay.
	protected override IEnumerator Process()
	{
		double share = View.LastSpinResult.Spin.GetCreditsAwarded() / (Replays + 1);
		View.UpdateWinningHighlight();
		if (share > 0.0)
		{
			View.Root.UI.CurrentSlotMachineUI.UpdateWin(share, Delta);
			if (View.Root.Sound != null)
			{
				View.Root.Sound.Play(Sound.CreditsRollup);
			}
		}
		yield break;
	}
}
