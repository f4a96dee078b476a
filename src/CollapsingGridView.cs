using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Collapsing;
using UnityEngine;

// Shows a collapsing play: the grid dropped in, then the grid after each collapse in turn and what the collapse paid.
public class CollapsingGridView : MonoBehaviour
{
	public float CollapseSeconds = 0.5f;

	public event Action<List<GridOperationWithResults>> AllMatchesPlayingEvent;
	public event Action<int> CollapseEvent;
	public event Action CompleteEvent;
	public Action<string, bool> NotifyEvent { get; set; }
	public IPayoutScalarView PayoutScalarView { get; set; }

	public CollapsingReelConfig Config { get; private set; }
	public List<List<string>> Grid { get; private set; }
	public string PayText { get; private set; }

	private Func<double, string> m_formatter;

	public void Init(CollapsingReelConfig config, Func<double, string> creditFormatter)
	{
		Config = config;
		m_formatter = creditFormatter;
	}

	public void ShowStartingGrid(List<List<string>> grid)
	{
		Grid = grid;
		PayText = string.Empty;
	}

	public IEnumerator ShowResult(CollapsingReelGameResult result)
	{
		if (AllMatchesPlayingEvent != null && result.Operations.Count > 0)
		{
			AllMatchesPlayingEvent(result.Operations);
		}
		Grid = result.StartingGrid;
		for (int i = 0; i < result.Operations.Count; i++)
		{
			GridOperationWithResults operation = result.Operations[i];
			Grid = operation.Grid;
			PayText = m_formatter != null ? m_formatter(operation.Payouts.Where(p => p.Name == "Credits").Sum(p => p.Count)) : string.Empty;
			if (CollapseEvent != null)
			{
				CollapseEvent(i + 1);
			}
			if (NotifyEvent != null)
			{
				NotifyEvent("collapse", true);
			}
			if (PayoutScalarView != null)
			{
				PayoutScalarView.AnimateToState(operation.TotalMatched);
			}
			yield return new WaitForSeconds(CollapseSeconds);
		}
		if (PayoutScalarView != null)
		{
			PayoutScalarView.AnimateToState(0);
		}
		if (CompleteEvent != null)
		{
			CompleteEvent();
		}
	}
}
