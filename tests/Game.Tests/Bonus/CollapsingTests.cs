/*
 * Plays twenty seeded spins of a 3×3 collapsing grid with two equally weighted symbols. For each
 * spin it rebuilds the chain of grids from the starting grid and every operation's resulting grid.
 * Each operation's match count must equal what FindMatches finds on the grid before it. The cells
 * left in each column must reappear in order at the start of that column in the next grid. The
 * final grid must hold no match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Collapsing;
using Engine;
using Xunit;

namespace Game.Tests.Bonus
{
	[Collection("Engine")]
	public class CollapsingTests
	{
		[Fact]
		public void MatchedCellsAreRemovedAndTheCellsAboveFallIntoTheNextGrid()
		{
			var config = new CollapsingReelConfig { Width = 3, Height = 3, MinMatch = 3, SymbolWeights = new Dictionary<string, double> { { "A", 1 }, { "B", 1 } } };
			var game = new CollapsingReelGame(config, new PayPerSymbolPayoutScalar(new PayPerSymbolConfig()), new UpToMaxOperationLimiter(50), new Random(2));
			int collapses = 0;
			for (int spin = 0; spin < 20; spin++)
			{
				CollapsingReelGameResult result = game.Execute(new MachineState { BetResource = new Resource { Name = "Credits", Count = 1 }, CreditsBet = 1 }, new User { Credits = 100 });
				// grids[0] is the starting grid, and grids[i + 1] is the grid after operation i.
				List<List<List<string>>> grids = new[] { result.StartingGrid }.Concat(result.Operations.Select(o => o.Grid)).ToList();
				for (int i = 0; i < result.Operations.Count; i++, collapses++)
				{
					List<Point2> matched = result.Operations[i].Matches;
					Assert.Equal(game.FindMatches(grids[i]).Count, matched.Count);
					for (int x = 0; x < 3; x++)
					{
						// A column's cells that were not matched, in their order, are the ones
						// that must survive.
						List<string> kept = grids[i][x].Where((s, y) => !matched.Any(m => m.x == x && m.y == y)).ToList();
						// Survivors take the lowest y indices of the next grid's column; whatever
						// follows them is not checked.
						Assert.Equal(kept, grids[i + 1][x].Take(kept.Count));
					}
				}
				Assert.Empty(game.FindMatches(grids.Last()));
			}
			// This ensures the seeds produced at least one collapse, so the inner checks were not
			// vacuous.
			Assert.True(collapses > 0);
		}
	}
}
