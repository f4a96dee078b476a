/*
 * Checks slot machine rules end to end: each test builds a machine from JSON whose reels are
 * forced to fixed stops, spins it for a player with a known balance, and reads the winnings,
 * credits, resources or level that result. Every test calls Player first, which replaces the
 * global GameConfig.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Engine;
using Xunit;

namespace Game.Tests.Slot
{
	/// <summary>
	/// Tests in one xUnit collection never run in parallel, which these need because Player swaps
	/// the static GameConfig.Instance.
	/// </summary>
	[Collection("Engine")]
	public class SlotMachineTests
	{
		// Three reels of three rows; each reel always stops with the given symbols from top to bottom.
		private const string Symbols = "[{'Name':'A','Type':'Standard'},{'Name':'B','Type':'Standard'},{'Name':'W','Type':'Wild'},{'Name':'S','Type':'Scatter'}]";
		private const string Payouts = "[{'Symbol':'A','Type':'OrderedLine','Count':3,'Amount':10},{'Symbol':'S','Type':'Scatter','Count':2,'Amount':5},"
			+ "{'Symbol':'S','Type':'Scatter','Count':3,'Amount':8,'RewardType':'FreeSpin'}]";

		private static string Reel(params string[] rows)
		{
			// Weight 1 on the first entry and 0 on every other is what pins the stop.
			return "[" + string.Join(",", rows.Select((s, i) => "{'Symbol':'" + s + "','Weight':" + (i == 0 ? 1 : 0) + "}")) + "]";
		}

		private static Stream Json(string json)
		{
			// JSON is written with single quotes inside C# strings and turned into double quotes
			// here, so no value may contain an apostrophe.
			return new MemoryStream(Encoding.UTF8.GetBytes(json.Replace('\'', '"')));
		}

		// Two paylines: the middle row and the top row.
		private static SlotMachine Machine(string[] reel0, string[] reel1, string[] reel2, string extra = "")
		{
			// Extra text lands just before the closing brace, so it must start with a comma.
			string json = "{'Name':'Test','Symbols':" + Symbols + ",'Payouts':" + Payouts + ",'Paylines':[[1,1,1],[0,0,0]],"
				+ "'Reels':[" + Reel(reel0) + "," + Reel(reel1) + "," + Reel(reel2) + "]" + extra + "}";
			return new SlotMachine(new SlotConfig(Json(json)), null, new System.Random(1));
		}

		private static Engine.User Player(double credits)
		{
			// Replaced for each player so one test's levels can't leak into the next; level 2 at
			// 100 exp grants 50 credits.
			GameConfig.Instance = new GameConfig();
			GameConfig.Instance.LevelVariants.Add(new List<Level> { new Level { LevelNum = 1, RequiredExp = 0 }, new Level { LevelNum = 2, RequiredExp = 100, CreditGrant = 50 } });
			return new Engine.User { Credits = credits };
		}

		[Fact]
		public void ALineOfThreePaysThePayTableTimesTheLineBetAfterTakingTheBet()
		{
			var user = Player(1000);
			// Middle row reads A,A,A (payline 0); the top row B,B,A and the lone S pay nothing.
			var spin = Machine(new[] { "B", "A", "B" }, new[] { "B", "A", "S" }, new[] { "A", "A", "B" }).Spin(20, user, null);

			var line = Assert.IsType<WinningLine>(Assert.Single(spin.Result.Winnings));
			Assert.Equal(0, line.Payline.Index);
			// The line bet is the total bet split over the two paylines: 20 / 2 = 10, times the
			// pay of 10 gives 100.
			Assert.Equal(10 * 20 / 2, spin.GetCreditsAwarded());
			Assert.Equal(1000 - 20 + 100, user.Credits);
		}

		[Fact]
		public void AWildStandsInForAStandardSymbolButNotForAScatter()
		{
			var user = Player(1000);
			// Middle row A,W,A pays as A; the bottom row S,W,S counts only two scatters because
			// the wild doesn't join them, so no free spins.
			var machine = Machine(new[] { "B", "A", "S" }, new[] { "B", "W", "W" }, new[] { "B", "A", "S" });
			var spin = machine.Spin(20, user, null);

			Assert.Equal("A", Assert.Single(spin.Result.Winnings.OfType<WinningLine>()).Payout.Symbol.Name);
			Assert.Equal(2, Assert.Single(spin.Result.Winnings.OfType<WinningScatter>()).Matches.Count);
			Assert.Equal(0, user.GetResource("FreeSpin").Count);
		}

		[Fact]
		public void ScattersPayAnywhereOnTheReelsTimesTheTotalBet()
		{
			var user = Player(1000);
			var spin = Machine(new[] { "S", "B", "B" }, new[] { "B", "B", "A" }, new[] { "B", "A", "S" }).Spin(20, user, null);

			var scatter = Assert.IsType<WinningScatter>(Assert.Single(spin.Result.Winnings));
			Assert.Equal(2, scatter.Matches.Count);
			// Scatter pay uses the whole bet, not the line bet: 5 × 20 = 100.
			Assert.Equal(5 * 20, spin.GetCreditsAwarded());
		}

		[Fact]
		public void ThreeScattersTriggerFreeSpinsWhichTheFreeSpinMachinePlaysOneAtATime()
		{
			var user = Player(1000);
			// The diagonal holds three scatters: the 8 free spins are granted instead of credits,
			// so the balance is just 1000 less the bet.
			Machine(new[] { "S", "B", "B" }, new[] { "B", "S", "A" }, new[] { "B", "A", "S" }).Spin(20, user, null);
			Assert.Equal(8, user.GetResource("FreeSpin").Count);
			Assert.Equal(980, user.Credits);

			// BetResource makes this machine take its bet from the FreeSpin count instead of
			// credits.
			var freeSpins = Machine(new[] { "B" }, new[] { "A" }, new[] { "B" }, ",'BetResource':'FreeSpin','MachineCategory':'FreeSpin'");
			Assert.True(freeSpins.CanSpin(20, user));
			freeSpins.Spin(20, user, null);
			Assert.Equal(7, user.GetResource("FreeSpin").Count);
			Assert.Equal(980, user.Credits);
		}

		[Fact]
		public void ACreditSpinGrantsXpThatCrossesALevel()
		{
			var user = Player(1000);
			var machine = Machine(new[] { "B" }, new[] { "A" }, new[] { "B" });
			// The first 60-credit spin leaves exp under level 2's 100; the second reaches it.
			machine.Spin(60, user, null);
			Assert.False(user.CheckLevelUp(false));

			machine.Spin(60, user, null);
			Assert.True(user.CheckLevelUp(false));
			Assert.Equal(2, user.Level.LevelNum);
		}

		[Fact]
		public void ASingleLineMachineShowsTheOutcomeDrawnFromItsPayoutWeights()
		{
			var user = Player(1000);
			string json = "{'Name':'One','VisibleSymbolsPerReel':1,'Symbols':" + Symbols + ",'Payouts':" + Payouts + ",'Paylines':[[0,0,0]],"
				+ "'Reels':[['A','B','S'],['A','B','W'],['A','B','S']],'PayoutWeights':{'A:OrderedLine:3':1},'LossWeight':0}";
			var machine = new SingleLineSlotMachine(new SingleLineSlotConfig(Json(json)), new System.Random(3));

			for (int i = 0; i < 5; i++)
			{
				Assert.Equal("A:OrderedLine:3", Assert.Single(machine.Spin(10, user, null).Result.Winnings).Payout.Key);
			}
		}
	}
}
