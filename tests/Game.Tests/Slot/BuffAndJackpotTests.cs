/*
 * Each test builds a SlotMachine named "Test" from a JSON string. Its reels are weighted so every
 * reel stops at a chosen index. Player installs a one-level GameConfig and a user with 1000
 * credits, and spins charge the bet from that balance. The tests cover a buff's turn count, a
 * sticky wild kept through a JSON round trip of the user, a locked wild reel giving free respins,
 * a progressive jackpot that grows with qualifying bets, and machine XP with its high score.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Engine;
using Newtonsoft.Json;
using Xunit;

namespace Game.Tests.Slot
{
	[Collection("Engine")]
	public class BuffAndJackpotTests
	{
		// One payline (the middle row): three A pay 10 times the bet, three B pay the grand jackpot.
		private const string Symbols = "[{'Name':'A','Type':'Standard'},{'Name':'B','Type':'Standard'},{'Name':'W','Type':'Wild'}]";
		private const string Payouts = "[{'Symbol':'A','Type':'OrderedLine','Count':3,'Amount':10},{'Symbol':'B','Type':'OrderedLine','Count':3,'Amount':1,'RewardType':'GrandJackpot'}]";

		// A reel strip that always stops at the given index.
		private static string Reel(int stop, params string[] strip)
		{
			// Only the stop index gets weight 1; every other entry gets 0.
			return "[" + string.Join(",", strip.Select((s, i) => "{'Symbol':'" + s + "','Weight':" + (i == stop ? 1 : 0) + "}")) + "]";
		}

		private static SlotMachine Machine(string extra, params string[] reels)
		{
			// The extra text must start with a comma because it is spliced in after the reels. The
			// single payline [1,1,1] reads the middle row.
			string json = "{'Name':'Test','Symbols':" + Symbols + ",'Payouts':" + Payouts + ",'Paylines':[[1,1,1]],'Reels':[" + string.Join(",", reels) + "]" + extra + "}";
			// Single quotes become double quotes to make valid JSON. The fixed seed keeps the
			// machine's random draws repeatable.
			return new SlotMachine(new SlotConfig(new MemoryStream(Encoding.UTF8.GetBytes(json.Replace('\'', '"')))), null, new System.Random(1));
		}

		private static Engine.User Player()
		{
			GameConfig.Instance = new GameConfig();
			// A multiplier of 1 makes spin XP equal to the bet, as the last test relies on.
			GameConfig.Instance.LevelVariants.Add(new List<Level> { new Level { LevelNum = 1, RequiredExp = 0, ExpSpinMultiplier = 1 } });
			return new Engine.User { Credits = 1000 };
		}

		[Fact]
		public void ABuffLosesATurnEachSpinOfItsMachineAndGoesTheSpinAfterItsLast()
		{
			var user = Player();
			var buff = new StickySymbolBuff { StuckSymbol = new Symbol { Name = "B" }, X = 0, Y = 0, TotalTurns = 2 };
			user.BuffManager.AddBuff("Test", "Credits", buff);
			// The buff is registered under the machine name "Test" and "Credits", which this
			// machine matches.
			var machine = Machine("", Reel(0, "B", "A", "B"), Reel(0, "B", "B", "B"), Reel(0, "B", "A", "B"));

			machine.Spin(10, user, null);
			Assert.Equal(1, buff.TurnsRemaining);
			machine.Spin(10, user, null);
			Assert.Equal(0, buff.TurnsRemaining);
			// At 0 turns the buff is still reported as valid; it is removed on the next spin.
			Assert.Contains(buff, user.BuffManager.GetValidActiveBuffs("Test", "Credits"));
			machine.Spin(10, user, null);
			Assert.Empty(user.BuffManager.ActiveBuffs);
		}

		[Fact]
		public void ALandedWildSticksThroughTheSaveAndPaysOnTheNextSpin()
		{
			var user = Player();
			string sticky = ",'StickyPattern':'StickyWilds','StickyClearPattern':'Sticky:1'";
			// The middle row lands A, W, B, which wins nothing but puts a wild on reel 1.
			Machine(sticky, Reel(0, "B", "A", "B"), Reel(0, "B", "W", "B"), Reel(0, "B", "B", "B")).Spin(10, user, null);
			// A JSON round trip of the user shows the sticky wild is kept in the saved user.
			user = JsonConvert.DeserializeObject<Engine.User>(JsonConvert.SerializeObject(user));

			var next = Machine(sticky, Reel(0, "B", "A", "B"), Reel(0, "B", "B", "B"), Reel(0, "B", "A", "B"));
			var spin = next.Spin(10, user, null);
			Assert.Equal("W", spin.Result.MachineSymbols[1][1].Name);
			// The kept wild completes A, W, A in the middle row, paying 10 × the bet of 10 = 100.
			Assert.Equal(100, spin.GetCreditsAwarded());
			// Sticky:1 clears the wild after one spin, so reel 1 shows its own B again.
			Assert.Equal("B", next.Spin(10, user, null).Result.MachineSymbols[1][1].Name);
		}

		[Fact]
		public void AReelOfWildsLocksWhileTheOtherReelsRespinForFree()
		{
			var user = Player();
			string respin = ",'StickyPattern':'ReelRespin','StickyClearPattern':'Respin:2'";
			Machine(respin, Reel(3, "B", "A", "B", "W", "W", "W"), Reel(0, "B", "B", "B"), Reel(0, "B", "A", "B")).Spin(10, user, null);
			// Reel 0 lands its three wilds. The middle row W, B, A wins nothing, so only the bet
			// of 10 is charged.
			Assert.Equal(990, user.Credits);

			var next = Machine(respin, Reel(0, "B", "A", "B", "W", "W", "W"), Reel(0, "B", "B", "B"), Reel(0, "B", "A", "B"));
			// The locked reel stays at index 3, though this machine's reel 0 would stop at 0.
			Assert.Equal(3, next.Spin(10, user, null).Result.FinalPositions[0]);
			Assert.True(next.Spin(10, user, null).Result.IsLockedReelsLastSpin);
			// Both respins from Respin:2 are free, so credits stay at 990.
			Assert.Equal(990, user.Credits);
			Assert.Equal(0, next.Spin(10, user, null).Result.FinalPositions[0]);
			// After the respins reel 0 is free again and the bet is charged: 990 − 10 = 980.
			Assert.Equal(980, user.Credits);
		}

		[Fact]
		public void AQualifyingBetGrowsTheJackpotWinsItAndTheJackpotStartsAgain()
		{
			var user = Player();
			// Only bets of at least 20 qualify, and each adds half the bet to a jackpot starting
			// at 1000.
			GameConfig.Instance.ProgressiveJackpotConfigs["Test"] = new ProgressiveJackpotConfig { MinBet = 20, Jackpots = { new ProgressiveJackpotConfig.Tier { Name = "GrandJackpot", StartValue = 1000, BetContribution = 0.5 } } };
			// Every reel stops with B in the middle, so each spin lands the grand jackpot line.
			var machine = Machine("", Reel(0, "A", "B", "A"), Reel(0, "A", "B", "A"), Reel(0, "A", "B", "A"));

			// A bet of 10 is below MinBet, so even three B pay nothing.
			Assert.Empty(machine.Spin(10, user, null).Result.Winnings);
			Assert.Equal(990, user.Credits);
			var won = Assert.IsType<WinningProgressiveJackpot>(Assert.Single(machine.Spin(20, user, null).Result.Winnings));
			Assert.Equal("GrandJackpot", won.JackPotTier);
			// The bet of 20 adds 10, so the jackpot pays 1000 + 10 = 1010.
			Assert.Equal(1010, won.Payout.Amount);
			Assert.Equal(990 - 20 + 1010, user.Credits);

			user.ResetJackpot("Test", "GrandJackpot");
			// After a reset, the jackpot returns to its start value of 1000.
			Assert.Equal(1000, user.GetJackpot("Test", "GrandJackpot", 0));
		}

		[Fact]
		public void AMachineGrantingMachineXpGetsTheSpinsXpAndItsBiggestWinRaisesItsMastery()
		{
			var user = Player();
			var machine = Machine(",'GrantMachineXP':true", Reel(0, "B", "A", "B"), Reel(0, "B", "A", "B"), Reel(0, "B", "A", "B"));
			machine.Spin(10, user, null);
			machine.Spin(5, user, null);

			// Machine XP sums both bets at multiplier 1: 10 + 5 = 15.
			Assert.Equal(15, user.GetResource(GameConfig.MachineXPResource + "Test").Count);
			// The high score is the bigger win, 10 × 10 = 100, not the 50 from the bet of 5.
			Assert.Equal(100, user.GetResource("Test_highscore").Count);
		}
	}
}
