/*
 * Spawns doobers at random offsets within an area around the emitter and spreads them over a
 * duration. Each doober flies toward the shared Target.
 */
using System.Collections;
using UnityEngine;

public class DooberEmitter : MonoBehaviour
{
	public Doober DooberPrefab;
	public GameObject Target;

	public void Emit(int count, float duration, Rect area)
	{
		// A coroutine can't start on an inactive object, so emission is skipped then, as it is for
		// a zero or negative count.
		if (DooberPrefab != null && count > 0 && gameObject.activeInHierarchy)
		{
			StartCoroutine(EmitOverTime(count, duration, area));
		}
	}

	private IEnumerator EmitOverTime(int count, float duration, Rect area)
	{
		for (int i = 0; i < count; i++)
		{
			Vector3 offset = new Vector3(Random.Range(area.xMin, area.xMax), Random.Range(area.yMin, area.yMax), 0f);
			Doober doober = Instantiate(DooberPrefab, transform.position + offset, Quaternion.identity);
			doober.UseTarget(Target);
			if (duration > 0f)
			{
				// E.g. 10 doobers over 2 s spawn 0.2 s apart; a zero duration spawns them all in
				// one frame.
				yield return new WaitForSeconds(duration / count);
			}
		}
	}
}
