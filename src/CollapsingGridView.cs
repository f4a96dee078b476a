using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Collapsing;
using UnityEngine;

// Shows a collapsing play: the grid dropped in, then the grid after each collapse in turn and what the collapse paid. Each cell
// shows its symbol's prefab (Symbols, by name), the matched ones in their match state until they collapse.
public class CollapsingGridView : MonoBehaviour
{
	public float CollapseSeconds = 0.5f;
	public List<SymbolPair> Symbols;

	public event Action<List<GridOperationWithResults>> AllMatchesPlayingEvent;
	public event Action<int> CollapseEvent;
	public event Action CompleteEvent;
	public Action<string, bool> NotifyEvent { get; set; }
	public IPayoutScalarView PayoutScalarView { get; set; }

	public CollapsingReelConfig Config { get; private set; }
	public List<List<string>> Grid { get; private set; }
	public string PayText { get; private set; }

	private Func<double, string> m_formatter;
	private CollapsingSymbol[,] m_cells = new CollapsingSymbol[0, 0];

	public void Init(CollapsingReelConfig config, Func<double, string> creditFormatter)
	{
		Config = config;
		m_formatter = creditFormatter;
	}

	public void ShowStartingGrid(List<List<string>> grid)
	{
		Draw(grid);
		PayText = string.Empty;
	}

	public IEnumerator ShowResult(CollapsingReelGameResult result)
	{
		if (AllMatchesPlayingEvent != null && result.Operations.Count > 0)
		{
			AllMatchesPlayingEvent(result.Operations);
		}
		Draw(result.StartingGrid);
		for (int i = 0; i < result.Operations.Count; i++)
		{
			GridOperationWithResults operation = result.Operations[i];
			foreach (Engine.Point2 match in operation.Matches)
			{
				m_cells[match.x, match.y]?.ShowMatchState(true);
			}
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
			Draw(operation.Grid);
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

	// A symbol in each cell ([x][y], y 0 the bottom row), made from the top row down.
	private void Draw(List<List<string>> grid)
	{
		foreach (CollapsingSymbol cell in m_cells)
		{
			if (cell != null)
			{
				Destroy(cell.gameObject);
			}
		}
		Grid = grid;
		m_cells = new CollapsingSymbol[grid.Count, grid.Count == 0 ? 0 : grid[0].Count];
		for (int y = m_cells.GetLength(1) - 1; y >= 0; y--)
		{
			for (int x = 0; x < grid.Count; x++)
			{
				SymbolPair pair = Symbols.FirstOrDefault(p => p.Name == grid[x][y]);
				if (pair != null)
				{
					m_cells[x, y] = Instantiate(pair.Prefab, transform);
					m_cells[x, y].SymbolName = pair.Name;
					m_cells[x, y].transform.localPosition = new Vector3(x, y, 0f);
				}
			}
		}
	}
}
