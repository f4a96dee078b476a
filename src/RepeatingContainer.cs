/*
 * Tiles copies of ElementPrefab along local x, placing element i at i times ElementLength.
 * SetLength grows or trims the row, and ToggleVisibleElements shows only the elements that overlap
 * a scroll window.
 */
using System.Collections.Generic;
using UnityEngine;

public class RepeatingContainer : MonoBehaviour
{
	public GameObject ElementPrefab;
	public float ElementLength = 16f;

	private readonly List<GameObject> elements = new List<GameObject>();

	public void SetLength(float length)
	{
		// A length of 40 with 16-unit elements gives ceil(2.5) + 1 = 4 elements, and there is
		// always at least one.
		int count = Mathf.Max(1, Mathf.CeilToInt(length / ElementLength) + 1);
		while (elements.Count > count)
		{
			// Elements are trimmed from the end, so each remaining element keeps its index-based
			// position.
			Destroy(elements[elements.Count - 1]);
			elements.RemoveAt(elements.Count - 1);
		}
		while (elements.Count < count)
		{
			GameObject element = Instantiate(ElementPrefab, transform);
			element.SetActive(true);
			element.transform.localPosition = new Vector3(elements.Count * ElementLength, 0f, 0f);
			elements.Add(element);
		}
	}

	public void ToggleVisibleElements(float scrollX, float visibleLength)
	{
		for (int i = 0; i < elements.Count; i++)
		{
			float start = i * ElementLength;
			bool visible = start + ElementLength > scrollX && start < scrollX + visibleLength;
			if (elements[i].activeSelf != visible)
			{
				elements[i].SetActive(visible);
			}
		}
	}
}
