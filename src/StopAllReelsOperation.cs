/*
 * Machine-view operation that stops every reel of the last spin in turn and completes once all of
 * them have settled. Process subscribes to each reel's stop event, then stops the reels one by one
 * at the spin's final positions, waiting between stops. From the first anticipated reel on, it
 * rescales the spin speed of that reel and all later ones and adds highlight prefabs. Skip stops
 * all remaining reels at once. OnReelStopped plays the stop sound and may follow StopCurve.
 * OnReelSettled drops the reel from the pending list; when none remain, it destroys the
 * highlights, calls OnReelsStopped and completes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Engine;
using UnityEngine;

public class StopAllReelsOperation : MachineViewOperation
{
	private readonly float m_timeBetweenStops;
	private readonly List<SimpleReelView> m_pending = new List<SimpleReelView>();
	/// <summary>
	/// Guards StopReel so that each reel is told to stop only once, even when both the loop and
	/// StopRemaining reach it.
	/// </summary>
	private readonly List<SimpleReelView> m_stopped = new List<SimpleReelView>();
	private readonly List<GameObject> m_anticipations = new List<GameObject>();
	private bool m_started;
	private bool m_skipped;

	public StopAllReelsOperation(SimpleMachineView view, float timeBetweenStops)
		: base(view)
	{
		m_timeBetweenStops = timeBetweenStops;
		Skippable = true;
		AutoComplete = false;
	}

	public AnimationCurve StopCurve { get; set; }

	public Action OnReelsStopped { get; set; }

	protected override IEnumerator Process()
	{
		m_started = true;
		Spin spin = View.LastSpinResult.Spin;
		List<int> anticipated = spin.Result.AnticipationResults.Reels;
		m_pending.AddRange(View.Reels);
		foreach (SimpleReelView reel in View.Reels)
		{
			reel.OnReelStopped += OnReelStopped;
		}
		bool anticipating = false;
		for (int i = 0; i < View.Reels.Count && !m_skipped; i++)
		{
			// Anticipation is ignored when the result has a mystery reveal; the speed change is
			// applied once, at the first anticipated reel, to that reel and every reel after it.
			if (spin.Result.MysteryReveal == null && anticipated.Contains(i))
			{
				if (!anticipating)
				{
					anticipating = true;
					for (int j = i; j < View.Reels.Count; j++)
					{
						View.Reels[j].ScaleSpeed(Config.AnticipationSpinningSpeed, true);
					}
				}
				if (View.ReelAnticipationPrefab != null)
				{
					m_anticipations.Add(Util.InstantiateOnParent(View.ReelAnticipationPrefab, View.Reels[i].transform));
				}
				yield return new WaitForSeconds(Config.AnticiationSpinTimeBetweenEachStop);
			}
			StopReel(i);
			if (i < View.Reels.Count - 1 && m_timeBetweenStops > 0f && !m_skipped)
			{
				yield return new WaitForSeconds(m_timeBetweenStops);
			}
		}
		StopRemaining();
	}

	public override bool Skip()
	{
		if (!Skippable || IsDone || m_skipped)
		{
			return false;
		}
		m_skipped = true;
		if (m_started)
		{
			StopRemaining();
		}
		return false;
	}

	private void StopRemaining()
	{
		for (int i = 0; i < View.Reels.Count; i++)
		{
			StopReel(i);
		}
	}

	private void StopReel(int index)
	{
		SimpleReelView reel = View.Reels[index];
		if (m_stopped.Contains(reel))
		{
			return;
		}
		m_stopped.Add(reel);
		List<int> stops = View.LastSpinResult.Spin.Result.FinalPositions;
		// Falls back to the reel's current index when FinalPositions has fewer entries than there
		// are reels.
		reel.StopAt(index < stops.Count ? stops[index] : reel.CurrentIndex);
	}

	private void OnReelStopped(SimpleReelView reel)
	{
		if (!m_pending.Contains(reel))
		{
			return;
		}
		reel.OnReelStopped -= OnReelStopped;
		if (View.Root != null && View.Root.Sound != null)
		{
			View.Root.Sound.Play(Sound.ReelStop, true, reel.ReelIndex);
		}
		if (StopCurve != null && StopCurve.length > 0 && !m_skipped)
		{
			reel.FollowCurve(StopCurve, () => OnReelSettled(reel));
		}
		else
		{
			OnReelSettled(reel);
		}
	}

	private void OnReelSettled(SimpleReelView reel)
	{
		new FlushVFXComponent().TrySpawnFlushSymbols(View, reel, View.FinalFlushSpawnData, View.SymbolVFXInstances);
		m_pending.Remove(reel);
		// The IsDone check keeps OnReelsStopped and Complete from running again after the
		// operation has finished.
		if (m_pending.Count > 0 || IsDone)
		{
			return;
		}
		foreach (GameObject highlight in m_anticipations)
		{
			UnityEngine.Object.Destroy(highlight);
		}
		m_anticipations.Clear();
		if (OnReelsStopped != null)
		{
			OnReelsStopped();
		}
		Complete();
	}
}
