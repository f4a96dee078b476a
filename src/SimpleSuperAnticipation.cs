using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// Every reel shows the anticipation effect for the view's anticipation time (a second and a half when it names none).
public class SimpleSuperAnticipation : SimpleHypeEffect
{
	public override IEnumerator Process()
	{
		List<GameObject> effects = new List<GameObject>();
		if (View.ReelAnticipationPrefab != null)
		{
			foreach (SimpleReelView reel in View.Reels)
			{
				effects.Add(Object.Instantiate(View.ReelAnticipationPrefab, reel.transform.position, Quaternion.identity) as GameObject);
			}
		}
		float time = View.GetAnticipationTime();
		yield return new WaitForSeconds(time > 0f ? time : 1.5f);
		foreach (GameObject effect in effects)
		{
			Object.Destroy(effect);
		}
	}
}
