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
		private static readonly PayPerSymbolConfig Tiers = new PayPerSymbolConfig { PayHierarchy = new[] { new PayPerSymbolConfig.PayConfig { Matches = 10, Score = 1 }, new PayPerSymbolConfig.PayConfig { Matches = 100, Score = 2 } } };

		private static CollapsingReelConfig Config(params string[] symbols)
		{
			return new CollapsingReelConfig { Width = 3, Height = 3, MinMatch = 3, Symbols = symbols.ToList(), SymbolPays = new Dictionary<string, double> { { "A", 1 } } };
		}

		[Fact]
		public void CollapsesRepeatUpToTheLimiterAndPayThroughTheScalarOfAllCellsMatchedSoFar()
		{
			var game = new CollapsingReelGame(Config("A"), new PayPerSymbolPayoutScalar(Tiers), new UpToMaxOperationLimiter(2), new Random(1));
			var user = new User { Credits = 100 };
			var result = (CollapsingReelGameResult)game.Execute(new MachineState { BetResource = new Resource { Name = "Credits", Count = 10 }, CreditsBet = 10 }, user);
			Assert.Equal(new[] { 9.0, 18.0 }, result.Operations.Select(o => o.Payouts[0].Count));
			Assert.Equal(100 - 10 + 27 * 10, user.Credits);
		}

		[Fact]
		public void MatchedCellsAreRemovedAndTheCellsAboveFallIntoTheNextCollapsesGrid()
		{
			var game = new CollapsingReelGame(Config("A", "B"), new PayPerSymbolPayoutScalar(Tiers), new UpToMaxOperationLimiter(50), new Random(2));
			int checkedCollapses = 0;
			for (int spin = 0; spin < 20; spin++)
			{
				var result = (CollapsingReelGameResult)game.Execute(new MachineState { BetResource = new Resource { Name = "Credits", Count = 1 }, CreditsBet = 1 }, new User { Credits = 100 });
				List<List<List<string>>> grids = result.Operations.Select(o => o.Grid).Concat(new[] { result.FinalGrid }).ToList();
				for (int i = 0; i < result.Operations.Count; i++)
				{
					Assert.Equal(game.FindMatches(grids[i]).Count, result.Operations[i].Matches.Count);
					for (int x = 0; x < 3; x++)
					{
						List<string> kept = grids[i][x].Where((s, y) => !result.Operations[i].Matches.Any(m => m.x == x && m.y == y)).ToList();
						Assert.Equal(kept, grids[i + 1][x].Take(kept.Count));
					}
					checkedCollapses++;
				}
				Assert.Empty(game.FindMatches(result.FinalGrid));
			}
			Assert.True(checkedCollapses > 0);
		}
	}
}
