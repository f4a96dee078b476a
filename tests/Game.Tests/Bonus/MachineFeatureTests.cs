/*
 * Builds a small three-reel slot machine from inline JSON and checks each machine feature through
 * real spins. Reel weights every strip entry 0 except the chosen stop, so each reel lands where
 * the test says. Machine appends the feature's JSON to a base config with one payline and one
 * payout. Player installs a fresh GameConfig with a single level and gives the user 1000 credits.
 * StopAt rewrites the weights of the loaded layout between spins. With stop 0, the window shows
 * strip entries 0 to 2, so the payline row 1 shows the second entry.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Engine;
using Xunit;

namespace Game.Tests.Bonus
{
	[Collection("Engine")]
	public class MachineFeatureTests
	{
		// One payline (the middle row): three A pay 10 times the bet.
		private const string Symbols = "[{'Name':'A','Type':'Standard'},{'Name':'B','Type':'Standard'},{'Name':'M','Type':'Standard'},{'Name':'W','Type':'Wild'},{'Name':'SuperStack','Type':'Standard'}]";

		/// <summary>
		/// For example, Reel(0, "B", "A", "B") gives the weights 1, 0, 0, so the window always
		/// shows B, A, B.
		/// </summary>
		private static string Reel(int stop, params string[] strip)
		{
			return "[" + string.Join(",", strip.Select((s, i) => "{'Symbol':'" + s + "','Weight':" + (i == stop ? 1 : 0) + "}")) + "]";
		}

		private static SlotMachine Machine(string extra, params string[] reels)
		{
			// extra is spliced in as further JSON properties, so it must start with a comma.
			string json = "{'Name':'Test','Symbols':" + Symbols + ",'Payouts':[{'Symbol':'A','Type':'OrderedLine','Count':3,'Amount':10}],'Paylines':[[1,1,1]],'Reels':[" + string.Join(",", reels) + "]" + extra + "}";
			return new SlotMachine(new SlotConfig(new MemoryStream(Encoding.UTF8.GetBytes(json.Replace('\'', '"')))), null, new System.Random(1));
		}

		private static Engine.User Player()
		{
			GameConfig.Instance = new GameConfig();
			GameConfig.Instance.LevelVariants.Add(new List<Level> { new Level { LevelNum = 1, RequiredExp = 0, ExpSpinMultiplier = 1 } });
			return new Engine.User { Credits = 1000 };
		}

		/// <summary>
		/// Changing only the weights of the loaded layout makes later spins land on the new stop
		/// without rebuilding the machine.
		/// </summary>
		private static void StopAt(SlotMachine machine, int reel, int stop)
		{
			for (int i = 0; i < machine.Config.Layout[reel].Count; i++)
			{
				machine.Config.Layout[reel][i].Weight = i == stop ? 1 : 0;
			}
		}

		[Fact]
		public void AReelShowingTheTriggerLocksForTheNextSpinWhoseWinIsMultiplied()
		{
			var user = Player();
			var machine = Machine(",'LockedReelsConfigs':{'TriggerSymbol':'A','Turns':2,'Multipliers':[2,3]}", Reel(0, "B", "A", "B", "B", "B", "B"), Reel(0, "B", "B", "B", "A", "A", "A"), Reel(0, "B", "A", "B"));
			// The first spin shows A in the middle row of reels 0 and 2 but B on reel 1, so it
			// pays nothing while A triggers the lock.
			Assert.Equal(0, machine.Spin(10, user, null).GetCreditsAwarded());

			StopAt(machine, 0, 3);
			StopAt(machine, 1, 3);
			// Reel 0 at stop 3 would show B, B, B and reel 1 now shows A, A, A. The spin pays 10 ×
			// 10 = 100 × multiplier 2 = 200 only because reel 0 stays locked on A.
			var spin = machine.Spin(10, user, null);
			Assert.Equal("A", spin.Result.MachineSymbols[0][1].Name);
			Assert.Equal(200, spin.GetCreditsAwarded());
			// Its second and last turn pays the next multiplier; then the reel spins free again.
			spin = machine.Spin(10, user, null);
			Assert.Equal(300, spin.GetCreditsAwarded());
			Assert.True(spin.Result.IsLockedReelsLastSpin);
			// Once the lock is used up, reel 0 shows its own stop 3 again, with B in the middle.
			Assert.Equal("B", machine.Spin(10, user, null).Result.MachineSymbols[0][1].Name);
		}

		[Fact]
		public void AnUpgradedSymbolPaysTheMultiplierOfThePlayersLevelOfIt()
		{
			var user = Player();
			var machine = Machine(",'SymbolLevels':{'A':[1,2,3]}", Reel(0, "B", "A", "B"), Reel(0, "B", "A", "B"), Reel(0, "B", "A", "B"));
			user.SetResource("TestA", 2);
			// The user's level of A is 2, held as the resource named machine name plus symbol. The
			// line pays 100, and the result of 300 means the multiplier 3 at index 2 of [1, 2, 3]
			// is applied.
			Assert.Equal(300, machine.Spin(10, user, null).GetCreditsAwarded());
		}

		[Fact]
		public void EachSpinMovesTheRace()
		{
			var user = Player();
			var machine = Machine(",'RacingConfigs':[{'FinishLineDistance':1000,'Contenders':3,'MinMove':1,'MaxMove':5}]", Reel(0, "B", "A", "B"), Reel(0, "B", "B", "B"), Reel(0, "B", "A", "B"));
			machine.Spin(10, user, null);
			float first = machine.GetFeature<RacingFeature>().GetLeadingContender().CurrentDistance;
			var spin = machine.Spin(10, user, null);
			// The leader's distance grows between two spins, so every spin moves the race.
			Assert.True(machine.GetFeature<RacingFeature>().GetLeadingContender().CurrentDistance > first);
			Assert.Single(spin.Result.DisplayMechanics.OfType<RacingDisplayMechanic>());
		}

		[Fact]
		public void MysterySymbolsTurnIntoOneSubstituteAndTheWindowPaysWhatItShows()
		{
			var user = Player();
			// The middle reel shows only M, and A is the only substitute.
			var machine = Machine(",'MysterySymbolConfigs':[{'SymbolName':'M','Substitutes':['A']}]", Reel(0, "B", "A", "B"), Reel(0, "M", "M", "M"), Reel(0, "B", "A", "B"));
			var spin = machine.Spin(10, user, null);
			Assert.All(spin.Result.MachineSymbols[1], s => Assert.Equal("A", s.Name));
			Assert.Equal("A", spin.Result.MysteryReveal.ActualResults[1].Name);
			// After substitution the middle row reads A, A, A and pays 10 × 10 = 100.
			Assert.Equal(100, spin.GetCreditsAwarded());
		}

		[Fact]
		public void AllSuperStacksOfASpinShowOneDrawnSymbolAndPayIt()
		{
			var user = Player();
			// A is the only symbol a SuperStack can turn into.
			var machine = Machine(",'MechanicWeights':[['A']]", Reel(0, "B", "A", "B"), Reel(0, "SuperStack", "SuperStack", "SuperStack"), Reel(0, "B", "A", "B"));
			var spin = machine.Spin(10, user, null);
			Assert.All(spin.Result.MachineSymbols[1], s => Assert.Equal("A", s.Name));
			Assert.Equal("A", spin.Result.DisplayMechanics.OfType<SuperStackDisplayMechanic>().Single().Symbol.Name);
			Assert.Equal(100, spin.GetCreditsAwarded());
		}

		[Fact]
		public void AWildBurstTurnsItsShapeAroundTheDrawnCentreWildAndPaysIt()
		{
			var user = Player();
			// Chance 1 makes the burst certain. The position weights put its centre only at reel
			// 1, row 1, and the shape offsets [0,0] and [1,0] cover that cell and the one on reel
			// 2.
			string burst = ",'WildBurstOptions':{'Chance':1,'Symbol':'W'},'WildBurstShape':[[0,0],[1,0]],'WildBurstPositionWeights':[[0,0,0],[0,1,0],[0,0,0]]";
			var spin = Machine(burst, Reel(0, "B", "A", "B"), Reel(0, "B", "B", "B"), Reel(0, "B", "B", "B")).Spin(10, user, null);
			Assert.Equal(new[] { 1, 2 }, spin.Result.DisplayMechanics.OfType<WildBurstDisplayMechanic>().Single().Points.Select(p => p.x));
			// The wilds replace reels 1 and 2 in the middle row, so it reads A, W, W and pays as
			// three A: 100.
			Assert.Equal(new[] { "A", "W", "W" }, spin.Result.MachineSymbols.Select(r => r[1].Name));
			Assert.Equal(100, spin.GetCreditsAwarded());
		}
	}
}
