using Engine;

public class ReplaySpinAnimation : AllWinningLinesAnimations
{
	public ReplaySpinAnimation()
	{
		CanLoop = false;
		Mandatory = true;
		BlockSecondaryUI = true;
	}

	public int Replays { get; set; }
	public Spin SpinData { get; set; }

	// The view's replay: the win, a shake, each replay's spin, stop and win, then the closing shake and fail.
	public override float Duration
	{
		get { return 2f + 1.25f + Replays * (1f + 1f + 0.25f + 2f + 1.25f) + 2f + 0.1f; }
	}
}
