/*
 * InitSeamlessBackground destroys any earlier tiles, spawns two prefab copies under the given
 * parent and lines them up one width apart. Update then moves every tile each frame while
 * scrolling is enabled. A tile that passes an edge is wrapped by the combined span of the tiles.
 */
using System.Collections.Generic;
using UnityEngine;

// A background that scrolls sideways without a seam: two copies side by side, the one that leaves on one side coming back on the other.
public class ScrollingBackgroundView : MonoBehaviour
{
	public GameObject BackgroundPrefab;
	public float BackgroundWidth = 20f;
	public float ScrollSpeed = 5f;

	private readonly List<Transform> tiles = new List<Transform>();

	public bool IsEnabledScrolling { get; set; }
	public bool IsScrollingBackwards { get; set; }

	public void InitSeamlessBackground(Transform parent)
	{
		foreach (Transform tile in tiles)
		{
			if (tile != null)
			{
				Destroy(tile.gameObject);
			}
		}
		tiles.Clear();
		if (BackgroundPrefab == null)
		{
			return;
		}
		for (int i = 0; i < 2; i++)
		{
			tiles.Add(Instantiate(BackgroundPrefab, parent).transform);
		}
		ResetScrollingBackgroundView();
	}

	public void ResetScrollingBackgroundView()
	{
		for (int i = 0; i < tiles.Count; i++)
		{
			Vector3 pos = tiles[i].localPosition;
			tiles[i].localPosition = new Vector3(i * BackgroundWidth, pos.y, pos.z);
		}
	}

	void Update()
	{
		// A zero or negative width would break the wrap maths, so scrolling is skipped.
		if (!IsEnabledScrolling || BackgroundWidth <= 0f)
		{
			return;
		}
		// Forward scrolling moves tiles toward negative x.
		float step = ScrollSpeed * Time.deltaTime * (IsScrollingBackwards ? 1f : -1f);
		float span = BackgroundWidth * tiles.Count;
		foreach (Transform tile in tiles)
		{
			Vector3 pos = tile.localPosition;
			pos.x += step;
			// Example: width 20 gives a span of 40, so a tile reaching x = -20 jumps to 20, just
			// behind the other tile.
			if (pos.x <= -BackgroundWidth)
			{
				pos.x += span;
			}
			else if (pos.x > span - BackgroundWidth)
			{
				pos.x -= span;
			}
			tile.localPosition = pos;
		}
	}
}
