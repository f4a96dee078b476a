using System;
using System.Collections.Generic;
using System.Linq;
using Game.Tests.Start;
using UnityEngine;
using Xunit;

namespace Game.Tests.Jobs
{
	/// <summary>
	/// Runs in the same serial collection as the other engine tests, since the game state is
	/// shared.
	/// </summary>
	[Collection("Engine")]
	public class BonusJobsTests
	{
		private static Engine.User User
		{
			get { return UserManager.Instance.User; }
		}

		private static T Find<T>() where T : UnityEngine.Object
		{
			return UnityEngine.Object.FindObjectOfType<T>();
		}

		// From the lobby into the machine, as the player goes: the machine's card.
		private static SimpleMachineRoot Enter(string machine)
		{
			GameRun.Start();
			Assert.True(GameRun.RunUntil(() => Find<LobbyOrthoLogic>() != null));
			// The condition never holds, so this waits the full 2 seconds for the lobby to settle.
			// The same wait appears throughout.
			GameRun.RunUntil(() => false, 2f);
			// The bonus machines are three-reel classics: the Classic tab shows their cards.
			Program.Click("LobbyTab_Classic");
			GameRun.RunUntil(() => false, 1f);
			Program.Click("Card_" + machine);
			Assert.True(GameRun.RunUntil(() => Find<SimpleMachineRoot>() != null && Find<SimpleMachineRoot>().Logic != null, 30f));
			GameRun.RunUntil(() => false, 2f);
			return Find<SimpleMachineRoot>();
		}

		// Spins the reels until the machine hands over to a bonus game.
		private static void SpinUntilBonus(SimpleMachineRoot root)
		{
			// Bonus triggers are random, so spins are capped at 40 and the assert below fails the
			// test if none came.
			for (int i = 0; i < 40 && root.Logic.CurrentMachine == root.Logic.PrimaryMachine; i++)
			{
				Program.Click("SpinButton");
				GameRun.RunUntil(() => root.Logic.CurrentMachine != root.Logic.PrimaryMachine, 8f);
			}
			Assert.NotEqual(root.Logic.PrimaryMachine, root.Logic.CurrentMachine);
		}

		// The bonus paid its win into the credits (with a level-up's reward on top when the bonus's XP reached a new level).
		private static void Paid(double won, double creditsBefore, int levelBefore)
		{
			Assert.True(won > 0);
			// A level-up adds its grant to the credits, so only a lower bound holds then.
			if (User.Level.LevelNum == levelBefore)
			{
				Assert.Equal(creditsBefore + won, User.Credits);
			}
			else
			{
				Assert.True(User.Credits >= creditsBefore + won);
			}
		}

		[Fact]
		public void PickNDrawsFromItsPicksAndHandsOnToThePickedGame()
		{
			SimpleMachineRoot root = Enter("PickAWheel");
			SimplePickNMachineView pickN = root.SecondaryMachines.Select(m => m.View).OfType<SimplePickNMachineView>().Single();
			HashSet<string> picked = new HashSet<string>();
			// The pick is drawn at random, so up to 12 bonus rounds are given to see all three
			// outcomes.
			for (int round = 0; round < 12 && picked.Count < 3; round++)
			{
				SpinUntilBonus(root);
				// The selection runs over the picks and lands on what the machine drew: the mega wheel (whose spin button the player
				// clicks), free power spins or the wheel's multiplier (kept for the next wheel).
				Assert.True(GameRun.RunUntil(() => !pickN.BonusPrefabs.Any(p => p.IsSelected), 10f));
				Assert.True(GameRun.RunUntil(() => pickN.BonusPrefabs.Any(p => p.IsSelected), 60f));
				string pick = pickN.BonusPrefabs.Single(p => p.IsSelected).ResourceName;
				// MegaWheelMultiplier is kept as a resource. The other picks become the current
				// machine, whose bet resource carries the pick's name.
				Assert.True(GameRun.RunUntil(() => pick == "MegaWheelMultiplier" ? User.GetResource(pick).Count > 0 : root.Logic.CurrentMachine.GetBetResourceName() == pick, 30f));
				picked.Add(pick);
				// Back means the primary machine is current, every secondary view can spin, and
				// the main view is showing.
				Func<bool> back = () => root.Logic.CurrentMachine == root.Logic.PrimaryMachine && root.SecondaryMachines.All(m => m.View.CanSpin()) && root.MainMachineView.gameObject.activeInHierarchy;
				for (int i = 0; i < 60 && !back(); i++)
				{
					Program.Click("WheelSpinButton");
					GameRun.RunUntil(back, 2f);
				}
				Assert.True(back());
				// Leaving the bonus must consume its FreeSpin and MegaWheel resources.
				Assert.Equal(0, User.GetResource("FreeSpin").Count + User.GetResource("MegaWheel").Count);
			}
			Assert.Equal(3, picked.Count);
		}

		[Fact]
		public void ThePreFreeSpinWheelTurnsOncePerTriggerAndPaysEachSliceOnce()
		{
			SimpleMachineRoot root = Enter("PrizeWheel");
			SpinUntilBonus(root);
			PreFSWheelMachine wheel = (PreFSWheelMachine)root.SecondaryMachines.Single().View;
			Assert.IsType<Engine.SimpleMemoryWheelBonusMachine>(root.Logic.CurrentMachine);
			double credits = User.Credits;
			int level = User.Level.LevelNum;
			Assert.True(GameRun.RunUntil(() => wheel.gameObject.activeSelf, 30f));
			Assert.True(GameRun.RunUntil(() => root.Logic.CurrentMachine == root.Logic.PrimaryMachine && !wheel.gameObject.activeSelf, 60f));
			// Two turns (the trigger's count), two different slices: the memory wheel eliminates what it has paid.
			Engine.SimpleMemoryWheelResult last = ((Engine.SimpleMemoryWheelBonusMachine)wheel.Machine).LastResult;
			// The slices eliminated earlier plus the one selected last are every slice the wheel
			// paid.
			List<int> slices = last.PreviouslyEliminated.Concat(last.Selected).ToList();
			Assert.Equal(2, slices.Distinct().Count());
			// Each slice pays its multiplier times the bet. For example, multipliers 5 and 10 at a
			// bet of 100 pay 1500.
			double won = slices.Sum(i => wheel.Config.Payouts[i].BetMultiplier * User.BetAmount);
			Paid(won, credits, level);
			Assert.Equal(0, User.GetResource("PreFSWheel").Count);
			// The screen showed the last slice and the round's win; the credits move to what the round paid.
			Engine.SimpleMemoryWheelPayout slice = wheel.Config.Payouts[last.Selected[0]];
			Assert.Equal(slice.Text + ": " + Util.CreditFormat(slice.BetMultiplier * User.BetAmount, false, false, Util.DecimalFormat.NoDecimals), wheel.SliceText.text);
			Assert.Equal(Util.CreditFormat(won, false, false, Util.DecimalFormat.NoDecimals), wheel.WinText.text);
			CreditsShown(root);
		}

		// The machine's credit counter comes to the player's credits without another spin.
		private static void CreditsShown(SimpleMachineRoot root)
		{
			Assert.True(GameRun.RunUntil(() => root.UI.CurrentSlotMachineUI.CreditDisplay.text == Util.CreditFormat(User.Credits, false, false), 15f));
		}
	
		[Fact]
		public void FishingShowsEachFishsValueAndCatchesThreeDifferentOnes()
		{
			SimpleMachineRoot root = Enter("GoneFishing");
			FishingFeatureView pond = root.MainMachineView.GetComponent<FishingFeatureView>();
			Engine.SimpleMemoryWheelBonusMachine fishing = (Engine.SimpleMemoryWheelBonusMachine)root.Logic.SecondaryMachines.Single();
			// Before any bonus, the pond shows each payout at the current bet, in payout order.
			Assert.Equal(fishing.GetPayouts(User.BetAmount).Select(v => Util.CreditFormat(v, false)), pond.FishValueContainers.Select(f => f.Value.text));
			SpinUntilBonus(root);
			double credits = User.Credits;
			int level = User.Level.LevelNum;
			SimpleFishingMachine view = (SimpleFishingMachine)root.SecondaryMachines.Single().View;
			Assert.True(GameRun.RunUntil(() => root.Logic.CurrentMachine == root.Logic.PrimaryMachine && !view.gameObject.activeSelf, 60f));
			Assert.Equal(3, view.AllChosenFish.Distinct().Count());
			double won = view.AllChosenFish.Sum(i => fishing.Config.Payouts[i].BetMultiplier * User.BetAmount);
			Paid(won, credits, level);
			// The screen showed the last fish caught (named as on the reels) and the round's win; the credits move to what it paid.
			Assert.Equal("Fish " + (view.AllChosenFish.Last() + 1) + ": " + pond.FishValueContainers[view.AllChosenFish.Last()].Value.text, view.CatchText.text);
			Assert.Equal(Util.CreditFormat(won, false, false, Util.DecimalFormat.NoDecimals), view.WinText.text);
			CreditsShown(root);
		}
	
		// From the lobby into a classic machine (GameLogic) by its card.
		private static GameLogic EnterClassic(string machine)
		{
			ClickCard(machine);
			Assert.True(GameRun.RunUntil(() => Find<GameLogic>() != null && Find<GameLogic>().MainSlot.GetStateMachine() != null, 30f));
			GameRun.RunUntil(() => false, 2f);
			GameRun.CloseDialogs();
			return Find<GameLogic>();
		}

		// A new player's lobby, the Classic tab, its page swiped along to the machine's card as the player would, and the card's click.
		private static void ClickCard(string machine)
		{
			GameRun.ToLobby();
			Program.Click("LobbyTab_Classic");
			GameRun.RunUntil(() => false, 1f);
			LobbyOrthoLogic lobby = Find<LobbyOrthoLogic>();
			// Up to 10 swipes of one card width each, stopping once the card is active on screen.
			for (int i = 0; i < 10 && !UnityEngine.Object.FindObjectsOfType<LobbyCard>().Any(c => c.name == "Card_" + machine && c.gameObject.activeInHierarchy); i++)
			{
				// Moving the page container left brings the next card into view.
				lobby.PageContainer.localPosition -= new Vector3(lobby.LobbyPagePrefab.SingleCardWidth, 0f, 0f);
				GameRun.RunUntil(() => false, 0.5f);
			}
			Program.Click("Card_" + machine);
		}

		// Spins until the reels' three Bonus scatters take the game to its bonus screen, then plays the bonus with the given
		// clicks in turn until the game is back on its reels; what the bonus paid (the credits from the bonus screen on, less
		// a new level's grant).
		private static double PlayBonus(GameLogic logic, params string[] clicks)
		{
			SpinToBonus(logic);
			double credits = User.Credits;
			// Taken before the bonus plays, so Grants counts only the levels reached since then.
			int level = User.HighestGrantedLevel;
			for (int i = 0; i < 60 && !Back(logic); i++)
			{
				// The clicks cycle: with six tiles, attempt 7 clicks Tile1 again. Clicks on items
				// already used are expected to do nothing.
				Program.Click(clicks[i % clicks.Length]);
				GameRun.RunUntil(() => Back(logic), 1f);
			}
			Assert.True(Back(logic));
			Assert.Equal(0, User.GetResource("Bonus").Count);
			// The bonus win is the credit gain less the level grants. For example, a gain of 1500
			// with one 500 grant gives 1000.
			return User.Credits - credits - Grants(level);
		}

		// Back on the reels, the trigger spin's new levels (if its XP reached one) have granted their credits too.
		private static double Grants(int level)
		{
			// Sums the grants of levels above the captured one up to the highest granted. Going
			// from 3 to 5 adds the grants of levels 4 and 5.
			return Engine.GameConfig.Instance.Levels.Where(l => l.LevelNum > level && l.LevelNum <= User.HighestGrantedLevel).Sum(l => l.CreditGrant);
		}

		private static void SpinToBonus(GameLogic logic)
		{
			for (int i = 0; i < 20 && logic.CurrentScreen != logic.Bonus; i++)
			{
				Program.Click("SpinButton");
				GameRun.RunUntil(() => logic.CurrentScreen == logic.Bonus, 8f);
			}
			Assert.Equal(logic.Bonus, logic.CurrentScreen);
		}

		// The game is back on its reels, waiting for a spin.
		private static bool Back(GameLogic logic)
		{
			// The bonus is over only when the main slot is the screen and its state machine is
			// idle.
			return logic.CurrentScreen == logic.MainSlot && logic.MainSlot.GetStateMachine().CurrentState is IdleGameState;
		}

		// The summary that the pick games show at their end.
		private static string Summary()
		{
			return Find<UILogic>().FreeSpinSummaryDialog.GetComponentInChildren<tk2dTextMesh>(true).text;
		}

		// The plain pick (cards that turn up a prize), the barrels and the playing cards.
		[Theory]
		[InlineData("PickAPrize", "Pick")]
		[InlineData("PickABarrel", "Barrel")]
		[InlineData("PickACard", "Card")]
		public void APickRevealsPrizesUpToAnEndBonusAndPaysWhatTheSummaryShows(string machine, string item)
		{
			GameLogic logic = EnterClassic(machine);
			// Clicks the items named item1 to item6, for example Barrel1 to Barrel6.
			double won = PlayBonus(logic, Enumerable.Range(1, 6).Select(i => item + i).ToArray());
			Assert.True(won > 0);
			Assert.Equal("You won " + Util.CreditFormat(won, false, false, Util.DecimalFormat.OptionalDecimals) + " credits!", Summary());
		}

		[Fact]
		public void FindAPairTurnsTilesUpToTheFirstPairAndPaysItsValueAndTheNextRoundStartsFaceDown()
		{
			GameLogic logic = EnterClassic("FindAPair");
			string[] tiles = Enumerable.Range(1, 6).Select(i => "Tile" + i).ToArray();
			double won = PlayBonus(logic, tiles);
			Engine.FindPairConfig config = new Engine.FindPairConfig(new System.IO.MemoryStream(((BonusView)logic.Bonus).ConfigAsset.bytes));
			// The win must be one item's count times the bet.
			Assert.Contains(won, config.Items.Select(i => i.Count * User.BetAmount));
			Assert.Equal("You won " + Util.CreditFormat(won, false, false, Util.DecimalFormat.OptionalDecimals) + " credits!", Summary());
			SpinToBonus(logic);
			// A new bonus round shows all the tiles again and no "Value" text, so every tile
			// starts face down.
			Assert.True(GameRun.RunUntil(() => tiles.All(GameRun.Shown), 10f));
			Assert.DoesNotContain(logic.Bonus.GetComponentsInChildren<tk2dTextMesh>(), t => t.name == "Value");
		}

		[Fact]
		public void HiLoGuessesClimbTheWinTableAndTheGameOverPaysTheStepReached()
		{
			GameLogic logic = EnterClassic("HiLoCards");
			HiLoBonusView view = (HiLoBonusView)logic.Bonus;
			double won = PlayBonus(logic, "HiButton", "LoButton");
			Assert.Equal(Util.CreditFormat(won, false, false, Util.DecimalFormat.NoDecimals), view.RewardAmounts[view.CurrentReward].GetComponentInChildren<tk2dTextMesh>(true).text);
			Assert.Equal("You won " + Util.CreditFormat(won, false, false, Util.DecimalFormat.OptionalDecimals) + " credits!", Summary());
		}

		[Fact]
		public void DealOrNoDealPaysTheOfferTaken()
		{
			GameLogic logic = EnterClassic("DealOrNoDeal");
			DealNoDealBonusView view = (DealNoDealBonusView)logic.Bonus;
			double won = PlayBonus(logic, "RetryButton", "TakeButton");
			// The offer taken is between 5 and 50 bets.
			Assert.InRange(won, 5 * User.BetAmount, 50 * User.BetAmount);
			Assert.Equal(Util.CreditFormat(won, false, false, Util.DecimalFormat.NoDecimals), view.OfferText.text);
		}

		[Fact]
		public void MoneyBagsPaysTheLitBagsOfTheOfferTaken()
		{
			GameLogic logic = EnterClassic("MoneyBags");
			MoneyBagsBonusView view = (MoneyBagsBonusView)logic.Bonus;
			double won = PlayBonus(logic, "RetryButton", "TakeButton");
			List<int> bags = new Engine.MoneyBagsConfig(new System.IO.MemoryStream(view.ConfigAsset.bytes)).BagValues;
			// The win in bets must be the sum of two or three different bags. Pairs take i < j and
			// triples take i < j < k. Bags 1, 2, 3 give 3, 4, 5 and 6.
			Assert.Contains(won / User.BetAmount, bags.SelectMany((a, i) => bags.Skip(i + 1).Select(b => (double)a + b)).Concat(bags.SelectMany((a, i) => bags.Skip(i + 1).SelectMany((b, j) => bags.Skip(i + j + 2).Select(c => (double)a + b + c)))));
			Assert.Equal(Util.CreditFormat(won, false, false, Util.DecimalFormat.NoDecimals), view.WinningsText.text);
		}

		[Fact]
		public void TripleWheelPaysGreenPlusRedTimesYellowTimesTheBet()
		{
			GameLogic logic = EnterClassic("TripleWheel");
			TripleWheelBonusView view = (TripleWheelBonusView)logic.Bonus;
			double won = PlayBonus(logic, "Ticker1", "Ticker2", "Ticker3", "WheelSpinButton", "CloseButton");
			// For example, green 2 plus red 3, times yellow 4, at a bet of 100 pays 2000.
			Assert.Equal((double.Parse(view.GreenRewardText.text) + double.Parse(view.RedRewardText.text)) * double.Parse(view.YellowRewardText.text) * User.BetAmount, won);
			Assert.Equal(Util.CreditFormat(won, false, false, Util.DecimalFormat.NoDecimals), view.WinText.text);
		}

		[Fact]
		public void PyramidPicksClimbTheRowsAndPayTheWinningsShown()
		{
			GameLogic logic = EnterClassic("Pyramid");
			PyramidProgressiveBonusView view = (PyramidProgressiveBonusView)logic.Bonus;
			// Amulets per row, bottom to top. Names run Amulet0_0 to Amulet0_4, then Amulet1_0 and
			// on.
			int[] rows = { 5, 4, 3, 3, 2, 1 };
			SpinToBonus(logic);
			// The jackpots to find are the configured ones, grown by the bets: the machine's meters show what a jackpot pick pays.
			BaseMachineSpecificUI ui = Find<UILogic>().CurrentSlotMachineUI;
			Engine.ProgressiveJackpotConfig jackpots = Engine.GameConfig.Instance.GetProgressiveConfigForMachine("Pyramid");
			// "{0:n0}" formats with group separators and no decimals, as the meters show.
			Assert.True(GameRun.RunUntil(() => ui.MiniJackpot.text == string.Format("{0:n0}", User.GetJackpot("Pyramid", "MiniJackpot", 0)), 1f));
			// The mini jackpot has grown from its start value but stays below the grand's start.
			Assert.InRange(User.GetJackpot("Pyramid", "MiniJackpot", 0), jackpots.StartValue("MiniJackpot"), jackpots.StartValue("GrandJackpot") - 1);
			Assert.Equal(string.Format("{0:n0}", User.GetJackpot("Pyramid", "GrandJackpot", 0)), ui.GrandJackpot.text);
			Assert.True(User.GetJackpot("Pyramid", "GrandJackpot", 0) >= jackpots.StartValue("GrandJackpot"));
			double won = PlayBonus(logic, rows.SelectMany((n, row) => Enumerable.Range(0, n).Select(i => "Amulet" + row + "_" + i)).ToArray());
			Assert.Equal("Winnings: " + Util.CreditFormat(won, false, false, Util.DecimalFormat.NoDecimals), view.WinningText.text);
			Assert.Equal("You won " + Util.CreditFormat(won, false, false, Util.DecimalFormat.OptionalDecimals) + " credits!", Summary());
		}

		[Fact]
		public void TheClassicMegaWheelStopsOnADrawnSliceAndPaysItTimesTheBet()
		{
			GameLogic logic = EnterClassic("BigWheel");
			MegaWheelBonusView view = (MegaWheelBonusView)logic.Bonus;
			double won = PlayBonus(logic, "WheelSpinButton");
			// The win dialog shows the slice's bet multiple, and the credits have it.
			Assert.Contains(won / User.BetAmount, Engine.MegaWheelConfig.FromFile(new System.IO.MemoryStream(view.ConfigAsset.bytes)).Payouts.Select(p => p.BetMultiplier));
			// The multiplier text is the bet multiple itself, so a win of 2000 at a bet of 100
			// shows "20".
			Assert.Equal((won / User.BetAmount).ToString(), view.WheelMultiplierText.text);
			Assert.Equal(Util.CreditFormat(won, false, false, Util.DecimalFormat.NoDecimals), view.WinText.text);
		}

		[Fact]
		public void PachinkoDropsABallWhereThePlayerTapsAndPaysEachBallThatNeverLands()
		{
			GameLogic logic = EnterClassic("Pachinko");
			PachinkoBonusView view = (PachinkoBonusView)logic.Bonus;
			Engine.PachinkoConfig config = new Engine.PachinkoConfig(new System.IO.MemoryStream(view.ConfigAsset.bytes));
			SpinToBonus(logic);
			double credits = User.Credits;
			int level = User.HighestGrantedLevel;
			// The first tap puts the tutorial away; each tap after drops a ball above the point tapped.
			Assert.True(GameRun.RunUntil(() => view.BallText.text == config.BallCount.ToString(), 10f));
			// This first tap only dismisses the tutorial and drops no ball. Taps are written as "x
			// y".
			Program.Tap("960 540");
			Assert.False(view.TutorialPane.activeSelf);
			for (int i = 0; i < config.BallCount; i++)
			{
				// The ball taps are spread 250 apart from x = 400: 400, 650, 900 and on.
				Program.Tap((400 + 250 * i) + " 600");
			}
			Assert.Equal(config.BallCount, UnityEngine.Object.FindObjectsOfType<PachinkoBall>().Length);
			Assert.Equal("0", view.BallText.text);
			// No peg or bucket stops a ball (no 2D physics): the game's end expires each, paying its expire credits.
			Assert.True(GameRun.RunUntil(() => Back(logic), 60f));
			// For example, 5 balls times an expire multiplier of 2 at a bet of 100 pay 1000.
			double won = config.BallCount * config.ExpireMultiplier * User.BetAmount;
			Assert.Equal(credits + won + Grants(level), User.Credits);
			Assert.Equal("You won " + Util.CreditFormat(won, false, false, Util.DecimalFormat.OptionalDecimals) + " credits!", Summary());
		}

		// A bonus view given another game's machine (a config of the wrong type) refuses it.
		[Fact]
		public void APickNViewRefusesAMachineThatIsNotPickN()
		{
			EngineLoop.Reset();
			SimplePickNMachineView view = new GameObject("PickN").AddComponent<SimplePickNMachineView>();
			// A mega wheel machine handed to a pick-N view must throw InvalidOperationException.
			Exception refused = Assert.Throws<InvalidOperationException>(() => view.Init(new Engine.MegaWheelBonusMachine(new Engine.MegaWheelConfig()), null));
			Assert.Contains("Is the config correct?", refused.Message);
		}

		// Into the racing machine; the player picks the second contender and starts the race.
		private static SimpleMachineRoot EnterRace()
		{
			ClickCard("Racing");
			SimpleMachineRoot root = null;
			Assert.True(GameRun.RunUntil(() => (root = Find<SimpleMachineRoot>()) != null && root.Logic != null && root.UI.CurrentSlotMachineUI != null, 30f));
			GameRun.RunUntil(() => false, 2f);
			GameRun.CloseDialogs();
			// The second contender has index 1, as checked below.
			Program.Click("PickContender2");
			Program.Click("StartRaceButton");
			return root;
		}

		private static void SpinToIdle(SimpleMachineRoot root)
		{
			Program.Click("SpinButton");
			Assert.True(GameRun.RunUntil(() => !root.MainMachineView.Reels.Any(r => r.IsSpinning) && !root.MainMachineView.IsBlockingUIActions(), 30f));
		}

		[Fact]
		public void ARaceRunsToItsGoalWithoutAnExceptionAndPaysTheMarkersThePlayersContenderReachesInTheLead()
		{
			SimpleMachineRoot root = EnterRace();
			Engine.RacingFeature race = root.MainMachineView.Machine.GetFeature<Engine.RacingFeature>();
			Assert.Equal(1, race.SelectedContender);
			List<Engine.RacingContender> contenders = race.RacingContenders;
			List<string> exceptions = new List<string>();
			// Collects logged exceptions. It is removed in finally so the handler does not outlive
			// the test.
			Application.LogCallback log = (message, stack, type) => { if (type == LogType.Exception) exceptions.Add(message); };
			Application.logMessageReceived += log;
			try
			{
				double paid = 0;
				// The race ends at its goal, and the next one starts (and runs on until the player's contender has led at a marker).
				for (int i = 0; i < 80 && (race.RacingContenders == contenders || paid == 0); i++)
				{
					double credits = User.Credits;
					int level = User.Level.LevelNum;
					SpinToIdle(root);
					// The player watches the track for a second (a contender that reached a marker blinks).
					GameRun.RunUntil(() => false, 1f);
					Engine.Spin spin = root.LastSpinResult.Spin;
					Engine.RacingDisplayMechanic display = spin.Result.DisplayMechanics.OfType<Engine.RacingDisplayMechanic>().Single();
					// A marker reached by another contender pays nothing; the spin's credits hold the race's reward, which the toaster shows.
					Assert.Equal(display.ShowSmallRewardAnimation || display.ShowMediumRewardAnimation, display.RewardAmount > 0);
					// Without a level-up, the credits move by exactly the spin cost's count plus
					// the credits awarded.
					Assert.True(User.Level.LevelNum != level || User.Credits == credits + spin.Result.SpinCost.Count + spin.GetCreditsAwarded());
					if (display.RewardAmount > 0 && paid == 0)
					{
						paid = display.RewardAmount;
						// The reward is the small or medium config reward times the bet.
						Assert.Equal((display.ShowSmallRewardAnimation ? race.CurrentRacingConfig.SmallReward : race.CurrentRacingConfig.MediumReward) * User.BetAmount, paid);
						Assert.True(GameRun.RunUntil(() => Find<RacingFeatureView>().InTheLeadToaster.GetComponentInChildren<tk2dTextMesh>(true).text == Util.CreditFormat(paid, false, false, Util.DecimalFormat.NoDecimals), 5f));
					}
				}
				Assert.NotSame(contenders, race.RacingContenders);
				Assert.True(paid > 0);
			}
			finally
			{
				Application.logMessageReceived -= log;
			}
			Assert.Empty(exceptions);
		}

		// The code's answer to a bet change in the middle of a race: it asks first, and a player who closes the question keeps
		// both the bet and the race.
		[Fact]
		public void ABetChangeMidRaceAsksToRestartTheRaceAndClosingTheQuestionKeepsBetAndRace()
		{
			SimpleMachineRoot root = EnterRace();
			Engine.RacingFeature race = root.MainMachineView.Machine.GetFeature<Engine.RacingFeature>();
			SpinToIdle(root);
			double bet = User.BetAmount;
			float progress = race.Progress;
			Program.Click("BetAddButton");
			GenericDialog dialog = null;
			Assert.True(GameRun.RunUntil(() => (dialog = GameRun.Active<GenericDialog>()) != null, 5f));
			Assert.Equal("Restart Race?", dialog.TitleText.text);
			Program.Click(dialog.XButton.name);
			Assert.True(GameRun.RunUntil(() => GameRun.Active<GenericDialog>() == null, 5f));
			Assert.Equal(bet, User.BetAmount);
			// A progress above 0 shows the race had started, so the unchanged value proves it was
			// kept.
			Assert.True(progress > 0 && progress == race.Progress);
		}

		[Fact]
		public void MatchThreePicksRevealTheDrawnAssetThreeTimesAndPayItsMultipleOfTheBet()
		{
			GameRun.ToLobby();
			// The match three event runs from level two on (the remote config's Bonus queue).
			User.Exp = Engine.GameConfig.Instance.Levels.First(l => l.LevelNum == 2).RequiredExp;
			User.CheckLevelUp(false);
			GameEventManager.Instance.ActivePromotionEvents(false);
			Program.Click("LobbyTab_Video");
			Assert.True(GameRun.RunUntil(() => GameRun.Shown("Card_ExpandingWilds")));
			Program.Click("Card_ExpandingWilds");
			SimpleMachineRoot root = null;
			Assert.True(GameRun.RunUntil(() => (root = Find<SimpleMachineRoot>()) != null && root.Logic != null && root.UI.CurrentSlotMachineUI != null, 30f));
			GameRun.RunUntil(() => false, 2f);
			GameRun.CloseDialogs();
			// Plenty of credits, so 60 spins never run short.
			User.Credits = 1000000;
			double bonus = 0;
			for (int i = 0; i < 60 && bonus == 0; i++)
			{
				double before = User.Credits;
				int level = User.Level.LevelNum;
				Program.Click("SpinButton");
				Engine.Spin spin = root.LastSpinResult.Spin;
				// The bonus dialog blocks the idle state, so its appearance also ends the wait.
				Assert.True(GameRun.RunUntil(() => !root.MainMachineView.Reels.Any(r => r.IsSpinning) && !root.MainMachineView.IsBlockingUIActions() || GameRun.Active<MatchXBasicBonusFeatureDialogView>() != null, 30f));
				double grants = Engine.GameConfig.Instance.Levels.Where(l => l.LevelNum > level && l.LevelNum <= User.Level.LevelNum).Sum(l => l.CreditGrant);
				// What remains after the cost, the award and the grants is the bonus. It is 0 on
				// spins that did not win it.
				bonus = User.Credits - (before + spin.Result.SpinCost.Count + spin.GetCreditsAwarded() + grants);
			}
			// The bonus paid on the spin that won it: the drawn asset's multiple of the bet.
			MatchXBonusFeatureView view = GameRun.Active<MatchXBasicBonusFeatureDialogView>().View;
			Engine.PickMatchThreeBonusConfig config = ((MatchXBonusFeatureModifier)GameEventManager.Instance.GetActiveBonusMachineEvent("ExpandingWilds")).PickFeature.Config;
			Assert.Equal(config.PossibleResults.Single(r => r.Asset == view.WinningAsset).Multiplier * User.BetAmount, bonus);
			GameRun.RunUntil(() => false, 0.5f);
			// Picks one at a time, up to nine, stopping once the roll-up shows.
			for (int i = 1; i <= 9 && !view.RollupObject.gameObject.activeSelf; i++)
			{
				Program.Click("Pick" + i);
			}
			// The picks turned up the drawn asset three times, and the roll-up counts the win up before the dialog closes.
			Assert.Equal(Enumerable.Repeat(view.WinningAsset, 3), UnityEngine.Object.FindObjectsOfType<SimpleMatchThreePickItem>().Where(p => p.Matched).Select(p => p.Asset));
			Assert.True(GameRun.RunUntil(() => view.RollupObject.TextField.text == bonus.ToString("N0"), 4f));
			Assert.True(GameRun.RunUntil(() => GameRun.Active<MatchXBasicBonusFeatureDialogView>() == null, 10f));
		}
	}
}
