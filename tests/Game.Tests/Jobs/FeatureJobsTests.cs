/*
 * Tests machine features end to end in two ways. Some tests build a SlotLogic straight from a
 * machine's config file and spin it in code, checking the credits after each spin. Others enter a
 * machine through the lobby as the player does, press the spin button, and compare what the reels,
 * win meter and feature views show with the spin the logic returned. All tests share the static
 * UserManager user, and each helper sets that user's credits, level or bet before play. The xUnit
 * collection keeps these tests from running in parallel with others in "Engine".
 */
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
			// The config bundles are checked only once the lobby is up, and the test fails at once
			// if the named machine is not among them.
			GameRun.Start();
			Assert.True(GameRun.RunUntil(() => UnityEngine.Object.FindObjectOfType<LobbyOrthoLogic>() != null));
			Assert.Contains(ConfigManager.Instance.Bundles, b => b.Name == name);
			// With the random source seeded, each run of a test lands its features on the same
			// spins.
			UnityEngine.Random.InitState(7);
			UserManager.Instance.User.BetAmount = 100;
			// The config comes from a text file under Resources in the test output folder. The
			// stream is disposed when this block ends, so SlotConfig must read it all in its
			// constructor.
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
				// Credits are topped up to at least 100000 before every spin, so a run of up to
				// 300 spins never stops for lack of credit.
				user.Credits = Math.Max(user.Credits, 100000);
				double before = user.Credits;
				Spin spin = logic.Spin().Spin;
				// SpinCost.Count is added, so a cost is held as a negative count. With 100000
				// credits, a cost of -100 and a win of 250, credits must be 100150, compared to
				// three decimal places.
				Assert.Equal(before + spin.Result.SpinCost.Count + spin.GetCreditsAwarded(), user.Credits, 3);
				if (landed(spin))
				{
					return spin;
				}
			}
			// Reached only after every allowed spin has played without the condition holding.
			throw new Xunit.Sdk.XunitException("the feature never landed");
		}

		private static MachineSymbols Window(Spin spin)
		{
			// Indexed reel first, then row, as the tests below read it.
			return spin.Result.MachineSymbols;
		}

		[Fact]
		public void ExpandingWildsFillTheirReelAndPayTheLinesThroughIt()
		{
			SlotLogic logic = Machine("ExpandingWilds");
			// Waits for a spin that both shows a Wild somewhere and pays, so there is a wild line
			// to check.
			Spin spin = SpinUntil(logic, s => Window(s).Any(r => r.Any(x => x.Name == "Wild")) && s.GetCreditsAwarded() > 0);
			// Each reel holding any Wild must be Wild in every cell.
			Assert.All(Window(spin).Where(r => r.Any(x => x.Name == "Wild")), r => Assert.All(r, x => Assert.Equal("Wild", x.Name)));
			Assert.Contains(spin.Result.Winnings.OfType<WinningLine>(), w => w.Symbols.Any(s => s.Symbol.Name == "Wild"));
		}

		[Fact]
		public void AWinThroughAChainedCellBreaksAChain()
		{
			SlotLogic logic = Machine("BreakingChains");
			BreakingChainsSlotFeature feature = ((SlotMachine)logic.PrimaryMachine).GetFeature<BreakingChainsSlotFeature>();
			// The total chains are counted before any spin. SpinUntil stops at the first spin that
			// breaks any, so the difference should be that spin's breaks alone.
			int chains = feature.ChainState.Grid.Sum(r => r.Sum());
			Spin spin = SpinUntil(logic, s => s.Result.DisplayMechanics.OfType<ChainsDisplayMechanic>().Any(d => d.ChainsToBreak.Count > 0));
			Assert.Equal(chains - spin.Result.DisplayMechanics.OfType<ChainsDisplayMechanic>().Sum(d => d.ChainsToBreak.Count), feature.ChainState.Grid.Sum(r => r.Sum()));
		}

		// Into a machine as the player goes (at the given level): the lobby's tab, the machine's card, its first dialogs closed.
		private static SimpleMachineRoot Enter(string tab, string machine, int level = 1)
		{
			GameRun.ToLobby();
			// Sets the experience to the exact amount the level requires, and CheckLevelUp brings
			// the level up to match.
			UserManager.Instance.User.Exp = GameConfig.Instance.Levels.First(l => l.LevelNum == level).RequiredExp;
			UserManager.Instance.User.CheckLevelUp(false);
			// The promotion events that the game works out again each minute, at the player's level.
			GameEventManager.Instance.ActivePromotionEvents(false);
			Program.Click(tab);
			// Clicking the tab builds its cards over frames, so this waits for the machine's card
			// before clicking it.
			Assert.True(GameRun.RunUntil(() => UnityEngine.Object.FindObjectsOfType<LobbyCard>().Any(c => c.name == "Card_" + machine)));
			Program.Click("Card_" + machine);
			SimpleMachineRoot root = null;
			// root is assigned inside the condition, so it is filled in once the root, its logic
			// and its machine UI all exist.
			Assert.True(GameRun.RunUntil(() => (root = UnityEngine.Object.FindObjectOfType<SimpleMachineRoot>()) != null && root.Logic != null && root.UI.CurrentSlotMachineUI != null));
			// The condition never holds, so this just plays two seconds of game time, letting the
			// entry dialogs appear before they are closed.
			GameRun.RunUntil(() => false, 2f);
			GameRun.CloseDialogs();
			// Credits are set after the dialogs close, so no entry dialog changes them before the
			// test reads them.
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
				// RunUntil's result is ignored here, so a spin that doesn't settle within 30
				// seconds just moves on to the next click.
				GameRun.RunUntil(() =>
				{
					// hit is or-ed on every frame, because the watched thing may show only briefly
					// during a spin.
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

		// One spin with the spin button, played until the machine is idle again (at most 30 seconds of game time).
		private static Spin Play(SimpleMachineRoot root)
		{
			Program.Click("SpinButton");
			// The result is read right after the click, so the click must produce it at once while
			// the reels go on to animate.
			Spin spin = root.LastSpinResult.Spin;
			Assert.True(GameRun.RunUntil(() => !root.MainMachineView.Reels.Any(r => r.IsSpinning) && !root.MainMachineView.IsBlockingUIActions(), 30f));
			return spin;
		}

		// The symbols a reel shows, top row first.
		private static string Shown(SimpleMachineRoot root, int reel)
		{
			// Reads rows 0 to 2 only, so it assumes a three-row window.
			return string.Join(" ", Enumerable.Range(0, 3).Select(row => root.MainMachineView.Reels[reel].GetSymbolAtIndex(row).SymbolName));
		}

		// The reels show the window that the spin paid.
		private static void ShowsWindow(SimpleMachineRoot root, Spin spin)
		{
			// Each reel is compared as one space-joined string, reel by reel, across as many reels
			// as the window has.
			Assert.Equal(Window(spin).Select(r => string.Join(" ", r.Select(x => x.Name))), Enumerable.Range(0, Window(spin).Count).Select(reel => Shown(root, reel)));
		}

		private static string WinShown(SimpleMachineRoot root)
		{
			return root.UI.CurrentSlotMachineUI.WinDisplay.text;
		}

		[Fact]
		public void ALockedReelHoldsItsSymbolsOnTheScreenAndALockedSpinShowsItsWinWithItsMultiplier()
		{
			SimpleMachineRoot root = Enter("LobbyTab_Video", "LockedReels");
			LockedReelsFeature feature = root.MainMachineView.Machine.GetFeature<LockedReelsFeature>();
			double run = 0;
			Spin spin = null;
			// Plays up to 40 spins. The loop stops at a spin that is not the last locked spin and
			// pays a win with a multiplier above 1.
			for (int i = 0; i < 40 && (spin == null || spin.Result.IsLockedReelsLastSpin || !spin.Result.Winnings.Any(w => w.Multiplier > 1)); i++)
			{
				// Before the spin, snapshots what each reel with a locked buff still running
				// shows, so the next assertion can prove those reels did not change.
				Dictionary<int, string> held = feature.GetLockedReelBuffs(UserManager.Instance.User).Where(b => b.TurnsRemaining > 0).ToDictionary(b => b.ReelIndex, b => Shown(root, b.ReelIndex));
				spin = Play(root);
				ShowsWindow(root, spin);
				Assert.All(held, h => Assert.Equal(h.Value, Shown(root, h.Key)));
				// The win meter adds up the wins of the spins the reels are locked for.
				run = (held.Count > 0 ? run : 0) + spin.GetCreditsAwarded();
				Assert.Equal(run.ToString("N0"), WinShown(root));
			}
			// The multiplier view shows "x" followed by the first winning's multiplier, with no
			// space.
			Assert.Equal("x" + spin.Result.Winnings.First().Multiplier, GameRun.Active<LockedReelsFeatureView>().GetComponentsInChildren<tk2dTextMesh>().Single(t => t.name == "LockedReelsMultiplier").text);
		}

		[Fact]
		public void AStuckWildShowsOverItsCellOnlyOnTheSpinsAfterItLanded()
		{
			SimpleMachineRoot root = Enter("LobbyTab_Video", "StickyWilds");
			Engine.User user = UserManager.Instance.User;
			// A buff counts as held only once it has used a turn (TurnsRemaining below
			// TotalTurns), so a wild that has just landed is not yet held.
			Func<StickySymbolBuff[]> held = () => user.BuffManager.GetValidActiveBuffs("StickyWilds", null).OfType<StickySymbolBuff>().Where(b => b.TurnsRemaining < b.TotalTurns).ToArray();
			// Counts the stuck-wild overlay clones across all the reels.
			Func<int> overlays = () => root.MainMachineView.Reels.Sum(r => r.GetComponentsInChildren<UnityEngine.Transform>().Count(t => t.name == "StickyWildSymbol(Clone)"));
			Assert.True(SpinUntil(root, () =>
			{
				if (root.MainMachineView.Reels.Any(r => r.IsSpinning))
				{
					// While the reels spin, there is exactly one overlay per held buff.
					Assert.Equal(held().Length, overlays());
				}
				return held().Length > 0;
			}));
			Spin spin = root.LastSpinResult.Spin;
			// Each wild the spin paid shows: the stuck ones over their cell, those that landed on their reel.
			for (int reel = 0; reel < 5; reel++)
			{
				for (int row = 0; row < 3; row++)
				{
					bool stuck = held().Any(b => b.X == reel && b.Y == row);
					// A cell of the paid window is wild exactly when a held buff sits on it or its
					// reel shows a Wild there.
					Assert.Equal(Window(spin)[reel][row].IsWild(), stuck || root.MainMachineView.Reels[reel].GetSymbolAtIndex(row).SymbolName == "Wild");
				}
			}
		}

		[Fact]
		public void TheDrawnWildMultiplierShowsOnTheScreenAndTheWinMeterShowsTheMultipliedWin()
		{
			SimpleMachineRoot root = Enter("LobbyTab_Video", "RandomWildMultiplier");
			tk2dTextMesh text = root.MainMachineView.GetComponent<RandomWildMultiplierFeatureView>().MultiplierTextField;
			string shown = null;
			// shown keeps the last text starting with "x" seen while the field was active. It
			// survives the field hiding, and the first such text ends the search.
			Assert.True(SpinUntil(root, () => (shown = text.gameObject.activeInHierarchy && text.text.StartsWith("x") ? text.text : shown) != null));
			Spin spin = root.LastSpinResult.Spin;
			// The expected text has a space after the x.
			Assert.Equal("x " + spin.Result.DisplayMechanics.OfType<RandomWildMultiplierDisplayMechanic>().Single().Multiplier, shown);
			Assert.Equal(spin.GetCreditsAwarded().ToString("N0"), WinShown(root));
		}

		[Fact]
		public void EnoughCoinsWinTheirJackpotWhoseModuleAndTheWinMeterShowWhatItPaid()
		{
			SimpleMachineRoot root = Enter("LobbyTab_Video", "MultiScatterJackpot");
			MultiScatterJackpotFeatureView jackpots = GameRun.Active<MultiScatterJackpotFeatureView>();
			Assert.True(SpinUntil(root, () => root.LastSpinResult.Spin.Result.MultiScatterJackpotResult != null));
			Spin spin = root.LastSpinResult.Spin;
			MultiScatterJackpotConfig config = root.MainMachineView.Machine.Config.GetMultiScatterJackpotConfigForMachine("MultiScatterJackpot");
			// The module is picked by where the result's match count sits in the config. With
			// MatchCounts [3, 4, 5] and a match count of 4, module 1 must show the reward.
			Assert.Equal(spin.Result.MultiScatterJackpotResult.Reward.Count.ToString("N0"), jackpots.JackpotModules[config.MatchCounts.IndexOf(spin.Result.MultiScatterJackpotResult.MatchCount)].RewardText.text);
			Assert.Equal(spin.GetCreditsAwarded().ToString("N0"), WinShown(root));
		}

		[Fact]
		public void AWildBurstShowsItsWildsOnTheReelsAndABigWinLeavesTheMachineFreeToSpin()
		{
			SimpleMachineRoot root = Enter("LobbyTab_Video", "WildBurst");
			bool burst = false, big = false;
			// The burst and the big win may come on different spins. Play asserts that the machine
			// goes idle after each one, the big win included.
			for (int i = 0; i < 30 && !(burst && big); i++)
			{
				Spin spin = Play(root);
				ShowsWindow(root, spin);
				burst |= spin.Result.DisplayMechanics.OfType<WildBurstDisplayMechanic>().Any();
				// A win is big when it reaches the bet times BigWinThreshold. For example, a bet
				// of 100 with a threshold of 10 needs 1000.
				big |= spin.GetCreditsAwarded() >= spin.BetAmount * root.MainMachineView.Machine.Config.BigWinThreshold;
			}
			Assert.True(burst && big);
		}

		[Fact]
		public void ASuperSymbolShowsAsOneBlockOverItsCellsAndTheyPayAsItsSymbol()
		{
			SimpleMachineRoot root = Enter("LobbyTab_Classic", "SuperSymbols");
			SuperSymbolVisualBuff super = null;
			Spin spin = null;
			for (int i = 0; i < 30 && super == null; i++)
			{
				spin = Play(root);
				ShowsWindow(root, spin);
				// Takes the first super symbol buff found after each spin and stops once there is
				// one.
				super = UserManager.Instance.User.BuffManager.ActiveBuffs.OfType<SuperSymbolVisualBuff>().FirstOrDefault();
			}
			// With super symbols the strip holds two symbols above and two below the window: each place reads back as its own.
			Assert.All(root.MainMachineView.Reels, r => Assert.Equal(Enumerable.Range(-2, 7), Enumerable.Range(-2, 7).Select(v => r.GetVisibleIndexFromPosition(r.GetVisibleStopPosition(v)))));
			// SymbolComponents is private, so it is read by reflection.
			System.Reflection.FieldInfo parts = typeof(SimpleSymbol).GetField("SymbolComponents", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
			// Walks the Size by Size block from X, Y. With X = 1, Y = 0 and Size = 2, cells (1,0)
			// to (2,1) must carry offsets (0,0) to (1,1) and the super symbol's name.
			for (int reel = super.X; reel < super.X + super.Size; reel++)
			{
				for (int row = super.Y; row < super.Y + super.Size; row++)
				{
					SimpleSymbol shown = root.MainMachineView.Reels[reel].GetSymbolAtIndex(row);
					SuperSymbolComponent part = ((List<SimpleSymbolComponent>)parts.GetValue(shown)).OfType<SuperSymbolComponent>().Single();
					Assert.Equal((super.SuperSymbol.Name, reel - super.X, row - super.Y), (Window(spin)[reel][row].Name, part.XOffset, part.YOffset));
				}
			}
		}

		[Fact]
		public void MysterySymbolsOnEveryRowTurnOnTheScreenIntoTheSymbolTheSpinPaid()
		{
			SimpleMachineRoot root = Enter("LobbyTab_Classic", "MysteryReveal");
			SlotConfig config = root.MainMachineView.Machine.Config;
			// Looks up each reel's strip at its stop plus row 0 or row 2, wrapping around the
			// strip's length. For example, on a strip of 20 with stop 19, row 2 reads entry 1. The
			// check is true when a Mystery lands in the top or bottom row of any reel.
			Func<Spin, bool> offCentre = s => s.Result.FinalPositions.Select((stop, reel) => new[] { 0, 2 }.Any(row => config.Layout[reel][(stop + row) % config.Layout[reel].Count].Symbol.Name == "Mystery")).Any(m => m);
			Spin spin = null;
			for (int i = 0; i < 30 && (spin == null || !offCentre(spin)); i++)
			{
				spin = Play(root);
				// The check on each spin is that the reels, after revealing, show the symbols the
				// spin paid.
				ShowsWindow(root, spin);
			}
			Assert.True(offCentre(spin));
		}

		[Fact]
		public void AHypeRolledFromTheMachinesChancesPlaysOverEveryReelWhileTheReelsStillSpin()
		{
			// Replaces HypeManager's private static Rand with a seeded Random, so the hype rolls
			// repeat on every run.
			typeof(HypeManager).GetField("Rand", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, new Random(1));
			SimpleMachineRoot root = Enter("LobbyTab_Classic", "HypeAndAnticipation");
			Assert.Equal(0.2, root.Logic.PrimaryMachine.Config.HypeVariant.Current.ChanceMap[HypeType.ANTICIPATION]);
			// The hype counts once five anticipation clones sit at the scene root while every reel
			// is still spinning.
			Assert.True(SpinUntil(root, () => UnityEngine.Object.FindObjectsOfType<UnityEngine.GameObject>().Count(g => g.name == "ReelAnticipationPrefab(Clone)" && g.transform.parent == null) == 5 && root.MainMachineView.Reels.All(r => r.IsSpinning)));
		}

		[Fact]
		public void AWinWithTheCalledOutSymbolInTheWindowSoundsItsCallOut()
		{
			// Entered at level 2 rather than the default 1.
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
			// The reward texts are fixed strings, while the final check takes 5 and 25 times the
			// bet, so both agree only with a bet of 100.
			Assert.Equal(new[] { "500", "2,500" }, UnityEngine.Object.FindObjectOfType<WatermarkFeatureUI>().WatermarkContainers.Select(c => c.RewardText.text));
			double bonus = 0;
			for (int i = 0; i < 60 && bonus == 0; i++)
			{
				double before = user.Credits;
				int level = user.Level.LevelNum;
				Program.Click("SpinButton");
				Spin spin = root.LastSpinResult.Spin;
				Assert.True(GameRun.RunUntil(() => !root.MainMachineView.Reels.Any(r => r.IsSpinning) && !root.MainMachineView.IsBlockingUIActions(), 30f));
				// Adds up the credit grants of every level passed during the spin. Going from
				// level 2 to 3 with a grant of 1000 adds 1000.
				double grants = GameConfig.Instance.Levels.Where(l => l.LevelNum > level && l.LevelNum <= user.Level.LevelNum).Sum(l => l.CreditGrant);
				// The bonus is whatever credit change the cost, the win and the level grants don't
				// account for.
				bonus = user.Credits - (before + spin.Result.SpinCost.Count + spin.GetCreditsAwarded() + grants);
				// A bonus appears exactly on the spins that won an active feature.
				Assert.Equal(spin.Result.ActiveFeaturesWon.Count > 0, bonus != 0);
			}
			Assert.Contains(bonus, new[] { 5 * user.BetAmount, 25 * user.BetAmount });
			Assert.Equal(bonus.ToString("N0"), UnityEngine.Object.FindObjectsOfType<CreditAmountTarget>().Single(c => c.name.StartsWith("WatermarkWinCelebration_")).TextField.text);
		}

		[Fact]
		public void TheHourlyMachineShowsThePlayersUpgradeTokensAndItsUpgradeDialogEachSymbolsLevelAndCost()
		{
			SimpleMachineRoot root = Enter("LobbyTab_Classic", "HourlyBonus");
			// The hourly machine's own UI shows the token count as a plain number.
			Assert.Equal(UserManager.Instance.User.GetResource("UpgradeTokens").Count.ToString(), ((HourlyMachineSpecificUI)root.UI.CurrentSlotMachineUI).UpgradeResource.text);
			Program.Click("SymbolUpgradeButton");
			SymbolUpgradeDialog dialog = null;
			Assert.True(GameRun.RunUntil(() => (dialog = GameRun.Active<SymbolUpgradeDialog>()) != null, 5f));
			// A new player's symbols are at their first level, and too few tokens leave them there.
			Assert.All(dialog.GetComponentsInChildren<SymbolContainer>(), c => Assert.Equal(("1", root.Logic.Config.SymbolUpgradeCosts[0].ToString(), false), (c.SymbolLevel.text, c.UpgradeCost.text, c.UpgradeButton.gameObject.activeSelf)));
			// The dialog holds one container per symbol of the machine's config.
			Assert.Equal(root.Logic.Config.Symbols.Count, dialog.GetComponentsInChildren<SymbolContainer>().Length);
		}

		[Fact]
		public void WithTooFewTokensASymbolStaysAtItsLevel()
		{
			SlotLogic logic = Machine("HourlyBonus");
			Engine.User user = UserManager.Instance.User;
			// Nine tokens is too few here, so the upgrade below is called anyway to prove it
			// changes nothing.
			user.SetResource("UpgradeTokens", 9);
			Symbol seven = logic.Config.Symbols.First(s => s.Name == "Seven");
			Assert.False(UserManager.Instance.CanUpgradeSymbol(seven, logic.Config, true));
			UserManager.Instance.UpgradeSymbol(seven, logic.Config, "SymbolUpgradeDialog");
			// The Seven's level resource stays at 0, and no tokens are taken.
			Assert.Equal(0, user.GetResource("HourlyBonusSeven").Count);
			Assert.Equal(9, user.GetResource("UpgradeTokens").Count);
		}
	
		// Into the collapsing machine as the player goes: the lobby's Classic tab, then the machine's card.
		private static CollapsingRootView EnterCollapsing()
		{
			// Starts the game fresh rather than going back to the lobby.
			GameRun.Start();
			Assert.True(GameRun.RunUntil(() => UnityEngine.Object.FindObjectOfType<LobbyOrthoLogic>() != null));
			GameRun.RunUntil(() => false, 2f);
			Program.Click("LobbyTab_Classic");
			GameRun.RunUntil(() => false, 1f);
			Program.Click("Card_CollapsingGems");
			// The null-conditional chain waits for the root view, its primary view and its reel
			// game all at once.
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
			// The handler keeps the collapses of the last play that matched anything. The loop
			// stops at that play, so operations never belongs to an earlier one.
			root.PrimaryView.GridView.AllMatchesPlayingEvent += o => operations = o;
			double before = 0;
			for (int i = 0; i < 20 && operations == null; i++)
			{
				before = user.Credits;
				Program.Click("SpinButton");
				GameRun.RunUntil(() => false, 8f);
				// The play costs the bet of 100. Each matched symbol then pays BasePay times its
				// tier times 100, counting tiers across the whole play. If the first collapse
				// matches 3 symbols they take tiers 0, 1 and 2, and a second collapse of 2 takes
				// tiers 3 and 4, starting from the first collapse's TotalMatched.
				Assert.Equal(before - 100 + (operations == null ? 0 : 100 * operations.Select((o, k) => Enumerable.Range(k == 0 ? 0 : operations[k - 1].TotalMatched, o.Matches.Count).Sum(n => scalar.BasePay * scalar.GetScoreForMatches(n))).Sum()), user.Credits, 3);
			}
			Assert.NotNull(operations);
			Assert.Equal(user.Credits.ToString("N0"), root.UI.CreditCounter.GetComponentInChildren<tk2dTextMesh>().text);
			// The grid shows a gem in each cell of the grid left by the last collapse, top row first, and the win meter what the play paid.
			List<List<string>> grid = operations.Last().Grid;
			// Each grid column is read from index 4 down to 0, row by row, and must match the
			// order of the CollapsingSymbol children.
			Assert.Equal(Enumerable.Range(0, 5).Reverse().SelectMany(y => grid.Select(column => column[y])), root.PrimaryView.GridView.GetComponentsInChildren<CollapsingSymbol>().Select(c => c.SymbolName));
			// Adding the 100 bet back to the credit change leaves what the play paid.
			Assert.Equal((user.Credits - before + 100).ToString("N0"), root.UI.WinCounter.GetComponentInChildren<tk2dTextMesh>().text);
		}

		[Fact]
		public void WithTooLittleCreditTheCollapsingMachineDoesNotPlay()
		{
			CollapsingRootView root = EnterCollapsing();
			Engine.User user = UserManager.Instance.User;
			user.Credits = 50;
			// The bet is taken from the bet view, so CanExecute checks the same amount the player
			// would stake.
			root.MachineState.BetResource = new Resource { Name = "Credits", Count = root.UI.BetView.GetCurrentBetAmount() };
			// Of the two credit amounts, 50 must fail to play and 100 must be enough.
			Assert.False(root.PrimaryView.ReelGame.CanExecute(root.MachineState, user));
			user.Credits = 100;
			Assert.True(root.PrimaryView.ReelGame.CanExecute(root.MachineState, user));
		}
	}
}
