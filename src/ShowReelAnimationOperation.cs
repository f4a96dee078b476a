/*
 * Plays either every reel's win animation or every reel's lose animation, chosen by the flag given
 * at construction, and finishes at once.
 */
using System.Collections;

public class ShowReelAnimationOperation : MachineViewOperation
{
	public ShowReelAnimationOperation(SimpleMachineView view, bool won)
		: base(view)
	{
		Won = won;
	}

	public bool Won { get; private set; }

	protected override IEnumerator Process()
	{
		foreach (SimpleReelView reel in View.Reels)
		{
			if (Won)
			{
				reel.ShowWinAnimation();
			}
			else
			{
				reel.ShowLoseAnimation();
			}
		}
		yield break;
	}
}
