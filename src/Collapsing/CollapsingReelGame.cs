using System;
using System.Collections.Generic;
using System.Linq;
using Engine;

namespace Collapsing
{
	// A spin fills the grid at random; every run of MinMatch or more equal symbols in a column or row is matched, pays its cells
	// (symbol pay times the payout scalar, in bet multiples), and is removed: the cells above fall and new symbols fill from the top.
	// This repeats until nothing matches or the limiter's count of collapses is reached.
	public class CollapsingReelGame
	{
		private readonly Random m_random;

		public CollapsingReelGame(CollapsingReelConfig config, IPayoutScalar payoutScalar, IGridOperationLimiter limiter, Random random = null)
		{
			Config = config;
			PayoutScalar = payoutScalar;
			Limiter = limiter;
			m_random = random ?? new Random();
		}

		public CollapsingReelConfig Config { get; private set; }
		public IPayoutScalar PayoutScalar { get; private set; }
		public IGridOperationLimiter Limiter { get; private set; }

		public bool CanExecute(MachineState state, User user)
		{
			return state.BetResource != null && state.BetResource.Count > 0 && user.GetResource(state.BetResource.Name).Count >= state.BetResource.Count;
		}

		// A grid without any match, for the screen before the first spin.
		public List<List<string>> CreateJunkBoard()
		{
			List<List<string>> grid = Enumerable.Range(0, Config.Width).Select(x => new List<string>()).ToList();
			for (int x = 0; x < Config.Width; x++)
			{
				for (int y = 0; y < Config.Height; y++)
				{
					List<string> open = Config.Symbols.Where(s => !Ends(grid, x, y, s)).ToList();
					grid[x].Add((open.Count > 0 ? open : Config.Symbols)[m_random.Next(open.Count > 0 ? open.Count : Config.Symbols.Count)]);
				}
			}
			return grid;
		}

		public object Execute(MachineState state, User user)
		{
			user.UpdateResource(new Resource { Name = state.BetResource.Name, Count = -state.BetResource.Count });
			CollapsingReelGameResult result = new CollapsingReelGameResult { BetResource = state.BetResource, CreditResultScalar = state.CreditsBet };
			List<List<string>> grid = Enumerable.Range(0, Config.Width).Select(x => Enumerable.Range(0, Config.Height).Select(y => Draw()).ToList()).ToList();
			int limit = Limiter.GetMaxOperations(m_random);
			int matchedBefore = 0;
			List<Point2> matches;
			while (result.Operations.Count < limit && (matches = FindMatches(grid)).Count > 0)
			{
				double scalar = PayoutScalar.GetScalar(result.Operations.Count, matches.Count, matchedBefore);
				double pay = matches.Sum(m => Config.SymbolPays.TryGetValue(grid[m.x][m.y], out double p) ? p : 0) * scalar;
				GridOperationWithResults operation = new GridOperationWithResults { Grid = grid.Select(c => new List<string>(c)).ToList(), Matches = matches };
				operation.Payouts.Add(new Resource { Name = "Credits", Count = pay });
				result.Operations.Add(operation);
				matchedBefore += matches.Count;
				foreach (IGrouping<int, Point2> column in matches.GroupBy(m => m.x))
				{
					foreach (int y in column.Select(m => m.y).OrderByDescending(y => y))
					{
						grid[column.Key].RemoveAt(y);
					}
					while (grid[column.Key].Count < Config.Height)
					{
						grid[column.Key].Add(Draw());
					}
				}
			}
			result.FinalGrid = grid;
			result.ResourceGranted = result.Operations.SelectMany(o => o.Payouts).GroupBy(r => r.Name).Select(g => new Resource { Name = g.Key, Count = g.Sum(r => r.Count) }).ToList();
			foreach (Resource granted in result.ResourceGranted)
			{
				user.UpdateResource(new Resource { Name = granted.Name, Count = granted.Name == "Credits" ? granted.Count * result.CreditResultScalar : granted.Count });
			}
			return result;
		}

		// Every cell in a column or row run of MinMatch or more equal symbols.
		public List<Point2> FindMatches(List<List<string>> grid)
		{
			HashSet<int> cells = new HashSet<int>();
			for (int x = 0; x < Config.Width; x++)
			{
				for (int y = 0; y < Config.Height; y++)
				{
					int up = 0;
					while (y + up < Config.Height && grid[x][y + up] == grid[x][y])
					{
						up++;
					}
					int right = 0;
					while (x + right < Config.Width && grid[x + right][y] == grid[x][y])
					{
						right++;
					}
					for (int i = 0; up >= Config.MinMatch && i < up; i++)
					{
						cells.Add((x << 16) | (y + i));
					}
					for (int i = 0; right >= Config.MinMatch && i < right; i++)
					{
						cells.Add(((x + i) << 16) | y);
					}
				}
			}
			return cells.Select(c => new Point2 { x = c >> 16, y = c & 0xFFFF }).ToList();
		}

		private string Draw()
		{
			return Config.Symbols[m_random.Next(Config.Symbols.Count)];
		}

		// Whether s at (x, y) would end a run of MinMatch downwards or leftwards.
		private bool Ends(List<List<string>> grid, int x, int y, string s)
		{
			int n = Config.MinMatch - 1;
			return (y >= n && Enumerable.Range(1, n).All(i => grid[x][y - i] == s)) || (x >= n && Enumerable.Range(1, n).All(i => grid[x - i][y] == s));
		}
	}
}
