/*
 * A machine view step that starts the root's music fade when the view allows it, then finishes
 * immediately without waiting.
 */
using System.Collections;

public class FadeOutCurrentMachineMusicOperation : MachineViewOperation
{
	public FadeOutCurrentMachineMusicOperation(SimpleMachineView view)
		: base(view)
	{
	}

	protected override IEnumerator Process()
	{
		if (View.AllowMusicFading && View.Root != null)
		{
			View.Root.StartFadeMusic();
		}
		yield break;
	}
}
