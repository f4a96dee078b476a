using System.Collections;
using UnityEngine;

public class ShowReplayOperation : MachineViewOperation
{
	private const float ShakeStepSeconds = 0.125f;
	private const float ShakeDistance = 0.05f;

	public ShowReplayOperation(SimpleMachineView view, bool finished)
		: base(view)
	{
		Finished = finished;
	}

	// False: the reels shake before the replay spins; true: the shake is over and the dimmed symbols come back.
	public bool Finished { get; private set; }

	protected override IEnumerator Process()
	{
		if (Finished)
		{
			View.KillSymbolTintTweens();
			foreach (SimpleReelView reel in View.Reels)
			{
				reel.SetSymbolTint(Color.white);
			}
			yield break;
		}
		View.FadeAllSymbols();
		for (int i = 0; i < View.Reels.Count; i++)
		{
			View.Reels[i].ShakeReel(ShakeStepSeconds, ShakeDistance, i % 2 == 0 ? 1 : -1);
		}
		if (View.Root.Sound != null)
		{
			View.Root.Sound.Play(Sound.Features);
		}
	}
}
