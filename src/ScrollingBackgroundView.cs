using System.Collections.Generic;
using UnityEngine;

// Scrolls the race's backgrounds side by side, wrapping each one round behind the others so the scroll never ends.
public class ScrollingBackgroundView : MonoBehaviour
{
	public List<Transform> Backgrounds = new List<Transform>();
	public float BackgroundWidth = 100f;
	public float ScrollSpeed = 10f;
	public bool IsEnabledScrolling;
	public bool IsScrollingBackwards;

	private readonly List<Vector3> m_starts = new List<Vector3>();

	public void InitSeamlessBackground(Transform parent)
	{
		m_starts.Clear();
		for (int i = 0; i < Backgrounds.Count; i++)
		{
			Backgrounds[i].parent = parent;
			Backgrounds[i].localPosition = new Vector3(i * BackgroundWidth, Backgrounds[i].localPosition.y, Backgrounds[i].localPosition.z);
			m_starts.Add(Backgrounds[i].localPosition);
		}
	}

	public void ResetScrollingBackgroundView()
	{
		IsEnabledScrolling = false;
		IsScrollingBackwards = false;
		for (int i = 0; i < m_starts.Count; i++)
		{
			Backgrounds[i].localPosition = m_starts[i];
		}
	}

	private void Update()
	{
		if (!IsEnabledScrolling || Backgrounds.Count == 0)
		{
			return;
		}
		float span = BackgroundWidth * Backgrounds.Count;
		float step = ScrollSpeed * Time.deltaTime * (IsScrollingBackwards ? 1f : -1f);
		foreach (Transform background in Backgrounds)
		{
			Vector3 position = background.localPosition + new Vector3(step, 0f, 0f);
			position.x = position.x < -BackgroundWidth ? position.x + span : position.x > span - BackgroundWidth ? position.x - span : position.x;
			background.localPosition = position;
		}
	}
}
