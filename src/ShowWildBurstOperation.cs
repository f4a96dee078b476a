/*
 * Finds the cells where the spin shows a wild that the reel strip didn't draw, then runs the
 * feature's burst over those cells. Each reel's stop handler writes the final wilds into its own
 * cells. The points are computed before the handlers are attached, and the handlers read them
 * later.
 */
using System.Collections;
using System.Collections.Generic;
using Engine;

public class ShowWildBurstOperation : MachineViewOperation
{
	private readonly WildBurstDisplayMechanic m_mechanic;
	private List<Point> m_points;

	public ShowWildBurstOperation(SimpleMachineView view, WildBurstDisplayMechanic mechanic)
		: base(view)
	{
		m_mechanic = mechanic;
		SkipBlock = true;
	}

	// The burst cells are those where the spin's window shows a wild that the reel strip, stopped where the spin drew, does not.
	protected override IEnumerator Process()
	{
		WildBurstFeatureView feature = View.GetComponent<WildBurstFeatureView>();
		if (feature == null || m_mechanic == null)
		{
			yield break;
		}
		SpinResult result = View.LastSpinResult.Spin.Result;
		m_points = new List<Point>();
		// Bounded by the symbols, reels and final positions, so a missing column is skipped.
		for (int x = 0; x < result.MachineSymbols.Count && x < View.Reels.Count && x < result.FinalPositions.Count; x++)
		{
			List<WeightedSymbol> strip = View.Reels[x].ReelSymbols;
			for (int y = 0; y < result.MachineSymbols[x].Count; y++)
			{
				Symbol shown = result.MachineSymbols[x][y];
				// The strip wraps around. Example: stop 8 on a 10-symbol strip, row 3 reads index
				// 1.
				Symbol drawn = strip[(result.FinalPositions[x] + y) % strip.Count].Symbol;
				if (shown != null && shown.IsWild() && (drawn == null || !drawn.IsWild()))
				{
					m_points.Add(new Point(x, y));
				}
			}
		}
		foreach (SimpleReelView reel in View.Reels)
		{
			// Attached to every reel before the burst runs, so each stop can restore its reel's
			// wilds.
			reel.OnReelStopped += OnReelStopped;
		}
		IEnumerator burst = feature.Burst(View, m_points);
		while (burst.MoveNext())
		{
			yield return burst.Current;
		}
	}

	private void OnReelStopped(SimpleReelView reel)
	{
		// Each handler removes itself on the first stop, so it fires once per reel.
		reel.OnReelStopped -= OnReelStopped;
		SpinResult result = View.LastSpinResult.Spin.Result;
		foreach (Point point in m_points)
		{
			if (point.X == reel.ReelIndex)
			{
				// Rewrites only this reel's burst cells with the spin's final symbols.
				reel.SetSymbolAtIndex(point.Y, result.MachineSymbols[point.X][point.Y]);
			}
		}
	}
}
