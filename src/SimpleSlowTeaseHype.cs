using System.Collections;
using UnityEngine;

// The reels slow to a crawl under the hype objects, then pick up again.
public class SimpleSlowTeaseHype : SimpleHypeEffect
{
	public override IEnumerator Process()
	{
		View.ShowHypeObjects(true);
		float[] speeds = ScaleReels(0.35f, 0.5f);
		yield return new WaitForSeconds(1.5f);
		RestoreReels(speeds);
		View.ShowHypeObjects(false);
	}
}
