/*
 * A MonoBehaviour base for screens. It holds a state machine that subclasses assign, switches the
 * audio mixer snapshot, and can shake its own local position.
 */
using System.Collections;
using UnityEngine;

public class ScreenBehavior : MonoBehaviour
{
	public string ScreenType;

	protected ScreenStateMachine StateMachine;

	private bool m_shaking;

	public ScreenStateMachine GetStateMachine()
	{
		return StateMachine;
	}

	public virtual void ChangeSnapshot()
	{
		SlotsAudioManager.Instance.ChangeMixerSnapshot("Normal play mode", 1f);
	}

	public void Shake()
	{
		// A second shake is ignored while one runs, and coroutines can't start on an inactive
		// object.
		if (!m_shaking && gameObject.activeInHierarchy)
		{
			StartCoroutine(ShakeRoutine(0.5f, 0.1f));
		}
	}

	private IEnumerator ShakeRoutine(float duration, float magnitude)
	{
		m_shaking = true;
		Vector3 origin = transform.localPosition;
		for (float t = 0f; t < duration; t += Time.deltaTime)
		{
			// The offset fades linearly. Example: at 0.25 s of 0.5 s the offset is at most 0.05.
			float fade = 1f - t / duration;
			transform.localPosition = origin + new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), 0f) * magnitude * fade;
			yield return null;
		}
		// Restores the exact starting position, so no random offset remains.
		transform.localPosition = origin;
		m_shaking = false;
	}
}
