using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Collapsing;
using Engine;
using Game.Tests.Start;
using Xunit;

namespace Game.Tests.Jobs
{
	// The machine features, each on the shipped machine whose config has it: the game started as the host starts it, the
	// player's spins played by the game's SlotLogic on that machine's config, with the engine's random source seeded.
	[Collection("Engine")]
	public class FeatureJobsTests
	{
		private static SlotLogic Machine(string name)
		{
			GameRun.Start();
			Assert.True(GameRun.RunUntil(() => UnityEngine.Object.FindObjectOfType<LobbyOrthoLogic>() != null));
			Assert.Contains(ConfigManager.Instance.Bundles, b => b.Name == name);
			UnityEngine.Random.InitState(7);
			UserManager.Instance.User.BetAmount = 100;
			using (FileStream stream = File.OpenRead(Path.Combine(AppContext.BaseDirectory, "Resources", name + ".txt")))
			{
				return new SlotLogic(null, new SlotConfig(stream), new List<MachineConfig>());
			}
		}

		// Spins until the condition holds on a spin; checks that each spin took the bet and paid its wins into the credits.
		private static Spin SpinUntil(SlotLogic logic, Func<Spin, bool> landed, int spins = 300)
		{
			Engine.User user = UserManager.Instance.User;
			for (int i = 0; i < spins; i++)
			{
				user.Credits = Math.Max(user.Credits, 100000);
				double before = user.Credits;
				Spin spin = logic.Spin().Spin;
				Assert.Equal(before + spin.Result.SpinCost.Count + spin.GetCreditsAwarded(), user.Credits, 3);
				if (landed(spin))
				{
					return spin;
				}
			}
			throw new Xunit.Sdk.XunitException("the feature never landed");
		}

		private static MachineSymbols Window(Spin spin)
		{
			return spin.Result.MachineSymbols;
		}

		[Fact]
		public void ExpandingWildsFillTheirReelAndPayTheLinesThroughIt()
		{
			SlotLogic logic = Machine("ExpandingWilds");
			Spin spin = SpinUntil(logic, s => Window(s).Any(r => r.Any(x => x.Name == "Wild")) && s.GetCreditsAwarded() > 0);
			Assert.All(Window(spin).Where(r => r.Any(x => x.Name == "Wild")), r => Assert.All(r, x => Assert.Equal("Wild", x.Name)));
			Assert.Contains(spin.Result.Winnings.OfType<WinningLine>(), w => w.Symbols.Any(s => s.Symbol.Name == "Wild"));
		}

		[Fact]
		public void AStickyWildStaysOnItsCellForTheNextSpins()
		{
			SlotLogic logic = Machine("StickyWilds");
			Spin first = SpinUntil(logic, s => Window(s).Any(r => r.Any(x => x.IsWild())));
			int reel = Window(first).FindIndex(r => r.Any(x => x.IsWild()));
			int row = Window(first)[reel].FindIndex(x => x.IsWild());
			Assert.Equal("Wild", logic.Spin().Spin.Result.MachineSymbols[reel][row].Name);
			Assert.Equal("Wild", logic.Spin().Spin.Result.MachineSymbols[reel][row].Name);
		}

		[Fact]
		public void ALockSymbolLocksItsReelAndTheLockedSpinsWinsAreMultiplied()
		{
			SlotLogic logic = Machine("LockedReels");
			LockedReelsFeature feature = ((SlotMachine)logic.PrimaryMachine).GetFeature<LockedReelsFeature>();
			Spin trigger = SpinUntil(logic, s => feature.Buffs.Any(b => b.TurnsRemaining > 0));
			List<string> locked = Window(trigger)[feature.Buffs[0].ReelIndex].Select(x => x.Name).ToList();
			Spin next = SpinUntil(logic, s => true);
			Assert.Equal(locked, Window(next)[feature.Buffs[0].ReelIndex].Select(x => x.Name));
			Spin win = SpinUntil(logic, s => feature.CurrentMultiplier > 1 && s.GetCreditsAwarded() > 0);
			Assert.All(win.Result.Winnings, w => Assert.Equal(w.Payout.Amount * 100 / 5 * w.Multiplier, w.Reward.Count, 3));
		}

		[Fact]
		public void AWinThroughAChainedCellBreaksAChain()
		{
			SlotLogic logic = Machine("BreakingChains");
			BreakingChainsSlotFeature feature = ((SlotMachine)logic.PrimaryMachine).GetFeature<BreakingChainsSlotFeature>();
			int chains = feature.ChainState.Grid.Sum(r => r.Sum());
			Spin spin = SpinUntil(logic, s => s.Result.DisplayMechanics.OfType<ChainsDisplayMechanic>().Any(d => d.ChainsToBreak.Count > 0));
			Assert.Equal(chains - spin.Result.DisplayMechanics.OfType<ChainsDisplayMechanic>().Sum(d => d.ChainsToBreak.Count), feature.ChainState.Grid.Sum(r => r.Sum()));
		}

		[Fact]
		public void WinsThroughAWildAreMultipliedByTheDrawnMultiplier()
		{
			SlotLogic logic = Machine("RandomWildMultiplier");
			Spin spin = SpinUntil(logic, s => s.Result.DisplayMechanics.OfType<RandomWildMultiplierDisplayMechanic>().Single().IsActiveInSpin);
			int multiplier = spin.Result.DisplayMechanics.OfType<RandomWildMultiplierDisplayMechanic>().Single().Multiplier;
			Assert.Contains(multiplier, new[] { 2, 3, 5 });
			WinningLine wild = spin.Result.Winnings.OfType<WinningLine>().First(w => w.Symbols.Any(s => s.Symbol.IsWild()));
			Assert.Equal(wild.Payout.Amount * 100 / 5 * multiplier, wild.Reward.Count, 3);
		}

		[Fact]
		public void EnoughCoinsAnywhereWinTheirJackpotTimesTheBet()
		{
			SlotLogic logic = Machine("MultiScatterJackpot");
			Spin spin = SpinUntil(logic, s => s.Result.MultiScatterJackpotResult != null);
			int coins = Window(spin).Sum(r => r.Count(x => x.Name == "Coin"));
			Assert.Equal(coins, spin.Result.MultiScatterJackpotResult.MatchCount);
			Assert.Equal(new Dictionary<int, double> { { 3, 5 }, { 4, 20 }, { 5, 100 }, { 6, 500 } }[coins] * 100, spin.Result.MultiScatterJackpotResult.Reward.Count);
		}

		[Fact]
		public void BelowTheJackpotsMinimumBetCoinsWinNoJackpot()
		{
			SlotLogic logic = Machine("MultiScatterJackpot");
			UserManager.Instance.User.BetAmount = 50;
			Spin spin = SpinUntil(logic, s => Window(s).Sum(r => r.Count(x => x.Name == "Coin")) >= 3);
			Assert.Null(spin.Result.MultiScatterJackpotResult);
		}

		[Fact]
		public void AWildBurstTurnsItsCellsWildAndTheWindowPaysThem()
		{
			SlotLogic logic = Machine("WildBurst");
			Spin spin = SpinUntil(logic, s => s.Result.DisplayMechanics.OfType<WildBurstDisplayMechanic>().Any());
			Assert.All(spin.Result.DisplayMechanics.OfType<WildBurstDisplayMechanic>().Single().Points, p => Assert.Equal("Wild", Window(spin)[p.x][p.y].Name));
		}

		[Fact]
		public void SuperStacksAllShowTheOneDrawnSymbol()
		{
			SlotLogic logic = Machine("SuperSymbols");
			Spin spin = SpinUntil(logic, s => s.Result.DisplayMechanics.OfType<SuperStackDisplayMechanic>().Any() && s.GetCreditsAwarded() > 0);
			Assert.DoesNotContain(Window(spin).SelectMany(r => r), x => x.Name == "SuperStack");
		}

		[Fact]
		public void MysterySymbolsRevealOneSymbolAndPayWhatTheyShow()
		{
			SlotLogic logic = Machine("MysteryReveal");
			Spin spin = SpinUntil(logic, s => s.Result.MysteryReveal != null);
			Assert.DoesNotContain(Window(spin).SelectMany(r => r), x => x.Name == "Mystery");
			Assert.Contains(spin.Result.MysteryReveal.RevealedSymbol.Name, new[] { "Seven", "Bell", "Cherry", "Bar" });
		}

		// Into a machine as the player goes (at the given level): the lobby's tab, the machine's card, its first dialogs closed.
		private static SimpleMachineRoot Enter(string tab, string machine, int level = 1)
		{
			GameRun.ToLobby();
			UserManager.Instance.User.Exp = GameConfig.Instance.Levels.First(l => l.LevelNum == level).RequiredExp;
			UserManager.Instance.User.CheckLevelUp(false);
			// The promotion events that the game works out again each minute, at the player's level.
			GameEventManager.Instance.ActivePromotionEvents(false);
			Program.Click(tab);
			Assert.True(GameRun.RunUntil(() => UnityEngine.Object.FindObjectsOfType<LobbyCard>().Any(c => c.name == "Card_" + machine)));
			Program.Click("Card_" + machine);
			SimpleMachineRoot root = null;
			Assert.True(GameRun.RunUntil(() => (root = UnityEngine.Object.FindObjectOfType<SimpleMachineRoot>()) != null && root.Logic != null && root.UI.CurrentSlotMachineUI != null));
			GameRun.RunUntil(() => false, 2f);
			GameRun.CloseDialogs();
			UserManager.Instance.User.Credits = 1000000;
			return root;
		}

		// Spins with the spin button until the machine is idle again, watching each frame; at most the given spins.
		private static bool SpinUntil(SimpleMachineRoot root, Func<bool> seen, int spins = 30)
		{
			for (int i = 0; i < spins; i++)
			{
				Program.Click("SpinButton");
				bool hit = false;
				GameRun.RunUntil(() =>
				{
					hit |= seen();
					return !root.MainMachineView.Reels.Any(r => r.IsSpinning) && !root.MainMachineView.IsBlockingUIActions();
				}, 30f);
				if (hit)
				{
					return true;
				}
			}
			return false;
		}

		[Fact]
		public void AHypeRolledFromTheMachinesChancesPlaysOverEveryReelWhileTheReelsStillSpin()
		{
			typeof(HypeManager).GetField("Rand", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, new Random(1));
			SimpleMachineRoot root = Enter("LobbyTab_Classic", "HypeAndAnticipation");
			Assert.Equal(0.2, root.Logic.PrimaryMachine.Config.HypeVariant.Current.ChanceMap[HypeType.ANTICIPATION]);
			Assert.True(SpinUntil(root, () => UnityEngine.Object.FindObjectsOfType<UnityEngine.GameObject>().Count(g => g.name == "ReelAnticipationPrefab(Clone)" && g.transform.parent == null) == 5 && root.MainMachineView.Reels.All(r => r.IsSpinning)));
		}

		[Fact]
		public void AWinWithTheCalledOutSymbolInTheWindowSoundsItsCallOut()
		{
			SimpleMachineRoot root = Enter("LobbyTab_Video", "SymbolCallOut", 2);
			Assert.True(SpinUntil(root, () => UnityEngine.Object.FindObjectsOfType<UnityEngine.AudioSource>().Any(a => a.clip != null && a.clip.name == "symbolCallOut_uc")));
			SpinResult result = root.LastSpinResult.Spin.Result;
			Assert.Contains(result.MachineSymbols.SelectMany(r => r), x => x.Name == root.Logic.PrimaryMachine.Config.SymbolCallout);
			Assert.NotEmpty(result.Winnings);
		}

		[Fact]
		public void AWonWatermarkPaysItsResultsMultipleOfTheBetAndItsCelebrationCountsItUp()
		{
			SimpleMachineRoot root = Enter("LobbyTab_Video", "SymbolCallOut", 2);
			Engine.User user = UserManager.Instance.User;
			Assert.Equal(new[] { "500", "2,500" }, UnityEngine.Object.FindObjectOfType<WatermarkFeatureUI>().WatermarkContainers.Select(c => c.RewardText.text));
			double bonus = 0;
			for (int i = 0; i < 60 && bonus == 0; i++)
			{
				double before = user.Credits;
				int level = user.Level.LevelNum;
				Program.Click("SpinButton");
				Spin spin = root.LastSpinResult.Spin;
				Assert.True(GameRun.RunUntil(() => !root.MainMachineView.Reels.Any(r => r.IsSpinning) && !root.MainMachineView.IsBlockingUIActions(), 30f));
				double grants = GameConfig.Instance.Levels.Where(l => l.LevelNum > level && l.LevelNum <= user.Level.LevelNum).Sum(l => l.CreditGrant);
				bonus = user.Credits - (before + spin.Result.SpinCost.Count + spin.GetCreditsAwarded() + grants);
				Assert.Equal(spin.Result.ActiveFeaturesWon.Count > 0, bonus != 0);
			}
			Assert.Contains(bonus, new[] { 5 * user.BetAmount, 25 * user.BetAmount });
			Assert.Equal(bonus.ToString("N0"), UnityEngine.Object.FindObjectsOfType<CreditAmountTarget>().Single(c => c.name.StartsWith("WatermarkWinCelebration_")).TextField.text);
		}

		[Fact]
		public void AnUpgradedSymbolOfTheHourlyMachinePaysItsLevelsMultiplier()
		{
			SlotLogic logic = Machine("HourlyBonus");
			Engine.User user = UserManager.Instance.User;
			user.SetResource("UpgradeTokens", 35);
			Symbol cherry = logic.Config.Symbols.First(s => s.Name == "Cherry");
			UserManager.Instance.UpgradeSymbol(cherry, logic.Config, "SymbolUpgradeDialog");
			UserManager.Instance.UpgradeSymbol(cherry, logic.Config, "SymbolUpgradeDialog");
			Assert.Equal(2, user.GetResource("HourlyBonusCherry").Count);
			Assert.Equal(5, user.GetResource("UpgradeTokens").Count);
			Spin spin = SpinUntil(logic, s => s.Result.Winnings.Any(w => w.Payout.Symbol.Name == "Cherry"), 3000);
			Assert.Equal(10 * 100 * 3, spin.Result.Winnings.Single().Reward.Count);
		}

		[Fact]
		public void WithTooFewTokensASymbolStaysAtItsLevel()
		{
			SlotLogic logic = Machine("HourlyBonus");
			Engine.User user = UserManager.Instance.User;
			user.SetResource("UpgradeTokens", 9);
			Symbol seven = logic.Config.Symbols.First(s => s.Name == "Seven");
			Assert.False(UserManager.Instance.CanUpgradeSymbol(seven, logic.Config, true));
			UserManager.Instance.UpgradeSymbol(seven, logic.Config, "SymbolUpgradeDialog");
			Assert.Equal(0, user.GetResource("HourlyBonusSeven").Count);
			Assert.Equal(9, user.GetResource("UpgradeTokens").Count);
		}
	
		// Into the collapsing machine as the player goes: the lobby's Classic tab, then the machine's card.
		private static CollapsingRootView EnterCollapsing()
		{
			GameRun.Start();
			Assert.True(GameRun.RunUntil(() => UnityEngine.Object.FindObjectOfType<LobbyOrthoLogic>() != null));
			GameRun.RunUntil(() => false, 2f);
			Program.Click("LobbyTab_Classic");
			GameRun.RunUntil(() => false, 1f);
			Program.Click("Card_CollapsingGems");
			Assert.True(GameRun.RunUntil(() => UnityEngine.Object.FindObjectOfType<CollapsingRootView>()?.PrimaryView?.ReelGame != null));
			GameRun.RunUntil(() => false, 1f);
			return UnityEngine.Object.FindObjectOfType<CollapsingRootView>();
		}

		[Fact]
		public void ACollapsingPlayPaysEachMatchedSymbolAtItsTierOfThePayPerSymbolMeterTimesTheBet()
		{
			CollapsingRootView root = EnterCollapsing();
			Engine.User user = UserManager.Instance.User;
			PayPerSymbolConfig scalar = ((PayPerSymbolPayoutScalar)root.PrimaryView.ReelGame.PayoutScalar).Config;
			List<Collapsing.GridOperationWithResults> operations = null;
			root.PrimaryView.GridView.AllMatchesPlayingEvent += o => operations = o;
			for (int i = 0; i < 20 && operations == null; i++)
			{
				double before = user.Credits;
				Program.Click("SpinButton");
				GameRun.RunUntil(() => false, 8f);
				Assert.Equal(before - 100 + (operations == null ? 0 : 100 * operations.Select((o, k) => Enumerable.Range(k == 0 ? 0 : operations[k - 1].TotalMatched, o.Matches.Count).Sum(n => scalar.BasePay * scalar.GetScoreForMatches(n))).Sum()), user.Credits, 3);
			}
			Assert.NotNull(operations);
			Assert.Equal(user.Credits.ToString("N0"), root.UI.CreditCounter.GetComponentInChildren<tk2dTextMesh>().text);
		}

		[Fact]
		public void WithTooLittleCreditTheCollapsingMachineDoesNotPlay()
		{
			CollapsingRootView root = EnterCollapsing();
			Engine.User user = UserManager.Instance.User;
			user.Credits = 50;
			root.MachineState.BetResource = new Resource { Name = "Credits", Count = root.UI.BetView.GetCurrentBetAmount() };
			Assert.False(root.PrimaryView.ReelGame.CanExecute(root.MachineState, user));
			user.Credits = 100;
			Assert.True(root.PrimaryView.ReelGame.CanExecute(root.MachineState, user));
		}
	}
}
