using System;
using System.Collections.Generic;
using System.Linq;
using Engine;

namespace Collapsing
{
	// A play: takes the bet, drops in a grid and collapses its matches (see CollapsingReelConfig) while they last, up to the
	// limiter's count; each collapse pays through the payout scalar, in bets, and the credits won are the sum times the credit bet.
	public class CollapsingReelGame
	{
		/// <summary>
		/// Fill tries at most this many draws, then keeps the last one even if it has matches.
		/// </summary>
		private const int Redraws = 100;
		private readonly IGridOperationLimiter m_limiter;
		private readonly Random m_random;

		public CollapsingReelGame(CollapsingReelConfig config, IPayoutScalar payoutScalar, IGridOperationLimiter limiter, Random random = null)
		{
			Config = config;
			PayoutScalar = payoutScalar;
			m_limiter = limiter;
			m_random = random ?? new Random();
		}

		public CollapsingReelConfig Config { get; private set; }
		public IPayoutScalar PayoutScalar { get; private set; }

		public bool CanExecute(MachineState state, User user)
		{
			// Needs a positive bet that the user holds at least once over.
			return state.BetResource != null && state.BetResource.Count > 0 && user.GetResource(state.BetResource.Name).Count >= state.BetResource.Count;
		}

		public CollapsingReelGameResult Execute(MachineState state, User user)
		{
			CollapsingReelGameResult result = new CollapsingReelGameResult { BetResource = new Resource { Name = state.BetResource.Name, Count = state.BetResource.Count }, CreditResultScalar = state.CreditsBet };
			user.UpdateResource(new Resource { Name = state.BetResource.Name, Count = -state.BetResource.Count });
			// Counts one more spin under "<config name>_SpinCount".
			user.UpdateResource(new Resource { Name = Config.Name + "_SpinCount", Count = 1 });
			int max = m_limiter.GetOperationLimit(m_random);
			List<List<string>> grid = Enumerable.Range(0, Config.Width).Select(x => new List<string>()).ToList();
			// With a limit of zero the grid is drawn without matches, so no match shows that would
			// never be collapsed.
			Fill(grid, max > 0);
			// StartingGrid gets its own lists, apart from the grid the loop works on.
			result.StartingGrid = Copy(grid);
			while (result.Operations.Count < max && FindMatches(grid).Count > 0)
			{
				// The last allowed collapse refills without matches. With max 3, collapses 0 and 1
				// may refill with matches and collapse 2 may not.
				GridOperationWithResults collapse = Collapse(grid, result.Operations.Count == 0 ? 0 : result.Operations.Last().TotalMatched, result.Operations.Count, result.Operations.Count + 1 < max);
				result.Operations.Add(collapse);
				grid = collapse.Grid;
			}
			// Payouts are summed by name. Only Credits is scaled by the credit bet: 2 + 3 Credits
			// at a credit bet of 100 grant 500.
			result.ResourceGranted = result.Operations.SelectMany(o => o.Payouts).GroupBy(r => r.Name).Select(g => new Resource { Name = g.Key, Count = g.Sum(r => r.Count) }).ToList();
			foreach (Resource granted in result.ResourceGranted)
			{
				user.UpdateResource(new Resource { Name = granted.Name, Count = granted.Name == "Credits" ? granted.Count * result.CreditResultScalar : granted.Count });
			}
			return result;
		}

		// A grid without matches, to show before the first play.
		public List<List<string>> CreateJunkBoard()
		{
			List<List<string>> grid = Enumerable.Range(0, Config.Width).Select(x => new List<string>()).ToList();
			Fill(grid, false);
			return grid;
		}

		// The cells in a run of MinMatch or more of a symbol along a row or a column.
		public List<Point2> FindMatches(List<List<string>> grid)
		{
			HashSet<int> cells = new HashSet<int>();
			for (int x = 0; x < grid.Count; x++)
			{
				for (int y = 0; y < grid[x].Count; y++)
				{
					foreach (int[] step in new[] { new[] { 1, 0 }, new[] { 0, 1 } })
					{
						int run = 0;
						// Runs are counted forwards from each cell. At returns null past an edge,
						// which ends the run. Overlapping runs add the same cells again, and the
						// HashSet keeps each cell once.
						while (At(grid, x + step[0] * run, y + step[1] * run) == grid[x][y])
						{
							run++;
						}
						for (int i = 0; run >= Config.MinMatch && i < run; i++)
						{
							// Packs a cell as x * 10000 + y, so (2, 5) becomes 20005. This holds
							// only while columns are shorter than 10000.
							cells.Add((x + step[0] * i) * 10000 + y + step[1] * i);
						}
					}
				}
			}
			return cells.OrderBy(c => c).Select(c => new Point2 { x = c / 10000, y = c % 10000 }).ToList();
		}

		// Takes the matched symbols out, drops the ones above them and fills each column from the top; with allowMatches false,
		// the new symbols are drawn again until they make no match.
		public GridOperationWithResults Collapse(List<List<string>> grid, int matchedBefore, int collapsesBefore, bool allowMatches)
		{
			List<Point2> matches = FindMatches(grid);
			List<string> symbols = matches.Select(p => grid[p.x][p.y]).ToList();
			// Matched cells are removed, so the symbols after them move down by that many indexes.
			// Fill then appends at the column's end.
			List<List<string>> next = grid.Select((column, x) => column.Where((s, y) => !matches.Any(p => p.x == x && p.y == y)).ToList()).ToList();
			Fill(next, allowMatches);
			return new GridOperationWithResults { Matches = matches, MatchedSymbols = symbols, Payouts = PayoutScalar.GetPayouts(symbols, matchedBefore, collapsesBefore), TotalMatched = matchedBefore + symbols.Count, Grid = next };
		}

		private void Fill(List<List<string>> grid, bool allowMatches)
		{
			// Survivors per column. Each redraw removes only the newly drawn symbols.
			List<int> kept = grid.Select(c => c.Count).ToList();
			for (int draw = 0; draw < Redraws; draw++)
			{
				for (int x = 0; x < grid.Count; x++)
				{
					grid[x].RemoveRange(kept[x], grid[x].Count - kept[x]);
					while (grid[x].Count < Config.Height)
					{
						grid[x].Add(Draw());
					}
				}
				if (allowMatches || FindMatches(grid).Count == 0)
				{
					return;
				}
			}
		}

		private string Draw()
		{
			// A weighted draw. With weights A:1 and B:3, a pick in [0, 4) below 1 gives A,
			// anything else B.
			double pick = m_random.NextDouble() * Config.SymbolWeights.Values.Sum();
			foreach (var entry in Config.SymbolWeights)
			{
				if ((pick -= entry.Value) < 0)
				{
					return entry.Key;
				}
			}
			// Reached only if floating rounding leaves the pick at or above zero.
			return Config.SymbolWeights.Keys.Last();
		}

		private static string At(List<List<string>> grid, int x, int y)
		{
			return x < grid.Count && y < grid[x].Count ? grid[x][y] : null;
		}

		private static List<List<string>> Copy(List<List<string>> grid)
		{
			return grid.Select(c => new List<string>(c)).ToList();
		}
	}
}
