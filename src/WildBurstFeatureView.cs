/*
 * Draws the wild burst on a machine view. Burst clears earlier overlays, plays BurstTransition if
 * it has steps, then adds one overlay per point on that point's reel. FadeAllVFX dims every
 * overlay. HighlightVFX restores the overlay at a winning symbol's cell, using the point's
 * position in WildBurstVFXPoints as its index in m_vfx.
 */
using System.Collections;
using System.Collections.Generic;
using Engine;
using UnityEngine;

public class WildBurstFeatureView : MonoBehaviour
{
	private const float FadedAlpha = 0.4f;

	public SimpleTransition BurstTransition;
	public float SpawnInterval;

	private readonly List<GameObject> m_vfx = new List<GameObject>();

	// The cells the last burst turned wild.
	public List<Point> WildBurstVFXPoints { get; private set; }

	// Plays the burst and drops a wild overlay on each burst cell, one after the other.
	public IEnumerator Burst(SimpleMachineView view, List<Point> points)
	{
		ClearVFX();
		WildBurstVFXPoints = new List<Point>(points);
		if (BurstTransition != null && BurstTransition.Steps != null && BurstTransition.Steps.Count > 0)
		{
			bool done = false;
			System.Action onComplete = null;
			// Declared before it is assigned so the handler can remove itself once it runs.
			onComplete = () =>
			{
				BurstTransition.OnComplete -= onComplete;
				BurstTransition.gameObject.SetActive(false);
				done = true;
			};
			BurstTransition.gameObject.SetActive(true);
			BurstTransition.OnComplete += onComplete;
			BurstTransition.Trigger();
			// Polls once per frame until OnComplete has fired.
			while (!done)
			{
				yield return null;
			}
		}
		foreach (Point point in points)
		{
			// A point with no prefab, or with a reel index past the reels, gets no overlay but
			// still waits SpawnInterval.
			if (view.WildSymbolOverlayPrefab != null && point.X < view.Reels.Count)
			{
				SimpleReelView reel = view.Reels[point.X];
				GameObject vfx = Util.InstantiateOnParent(view.WildSymbolOverlayPrefab, reel.transform);
				vfx.transform.localPosition = new Vector3(0f, reel.GetVisibleStopPosition(point.Y), -1f);
				m_vfx.Add(vfx);
			}
			if (SpawnInterval > 0f)
			{
				yield return new WaitForSeconds(SpawnInterval);
			}
		}
	}

	public void FadeAllVFX()
	{
		foreach (GameObject vfx in m_vfx)
		{
			SetAlpha(vfx, FadedAlpha);
		}
	}

	// Brings back the burst overlay on a winning symbol's cell.
	public void HighlightVFX(SimpleSymbol symbol, Transform symbolTransform, WildBurstDisplayMechanic mechanic)
	{
		if (WildBurstVFXPoints == null)
		{
			return;
		}
		int index = WildBurstVFXPoints.FindIndex(p => p.X == symbol.ReelIndex && p.Y == symbol.VisibleIndex);
		if (index >= 0 && index < m_vfx.Count)
		{
			SetAlpha(m_vfx[index], 1f);
		}
	}

	public void ClearVFX()
	{
		foreach (GameObject vfx in m_vfx)
		{
			if (vfx != null)
			{
				Destroy(vfx);
			}
		}
		m_vfx.Clear();
		// With the points cleared, HighlightVFX does nothing until the next Burst.
		WildBurstVFXPoints = null;
	}

	private static void SetAlpha(GameObject vfx, float alpha)
	{
		if (vfx == null)
		{
			return;
		}
		// Only alpha changes, and each sprite keeps its colour; GetComponentsInChildren without an
		// argument skips inactive children.
		foreach (tk2dBaseSprite sprite in vfx.GetComponentsInChildren<tk2dBaseSprite>())
		{
			Color color = sprite.color;
			color.a = alpha;
			sprite.color = color;
		}
	}
}
