/*
 * Hides the win and lose animations on every reel of the view in one step.
 */
using System.Collections;

public class ClearReelAnimationOperation : MachineViewOperation
{
	public ClearReelAnimationOperation(SimpleMachineView view)
		: base(view)
	{
	}

	protected override IEnumerator Process()
	{
		foreach (SimpleReelView reel in View.Reels)
		{
			reel.HideWinAnimation();
			reel.HideLoseAnimation();
		}
		yield break;
	}
}
