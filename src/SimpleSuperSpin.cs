using System.Collections;
using UnityEngine;

// The reels race at twice their speed under the hype objects for a second.
public class SimpleSuperSpin : SimpleHypeEffect
{
	public override IEnumerator Process()
	{
		View.ShowHypeObjects(true);
		float[] speeds = ScaleReels(2f, 0.25f);
		yield return new WaitForSeconds(1f);
		RestoreReels(speeds);
		View.ShowHypeObjects(false);
	}
}
