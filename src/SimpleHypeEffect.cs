using System.Collections;
using Engine;

// A show played on a machine's spinning reels to build excitement about the result.
public class SimpleHypeEffect
{
	public SimpleMachineView View { get; set; }
	public HypeType Type { get; set; }
	public SpinResult Result { get; set; }

	public virtual IEnumerator Process()
	{
		yield break;
	}

	// Sets every reel to the given share of the speed it spun at, over the given time; returns those speeds.
	protected float[] ScaleReels(float percent, float time)
	{
		float[] speeds = new float[View.Reels.Count];
		for (int i = 0; i < View.Reels.Count; i++)
		{
			speeds[i] = View.Reels[i].VelocityY;
			if (View.Reels[i].IsSpinning)
			{
				View.Reels[i].ScaleSpeedSmooth(percent, time);
			}
		}
		return speeds;
	}

	protected void RestoreReels(float[] speeds)
	{
		for (int i = 0; i < speeds.Length && i < View.Reels.Count; i++)
		{
			if (View.Reels[i].IsSpinning)
			{
				View.Reels[i].ScaleSpeed(speeds[i], true);
			}
		}
	}
}
