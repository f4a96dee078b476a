/*
 * Tests that drive the game from its lobby into slot machines through the host's clicks and the
 * engine's frame loop, then check credits, displays, dialogs and machine state against the spins
 * the machines computed. Every test first reaches the lobby through GameRun.ToLobby, directly or
 * through OpenMachine or OpenClassic, which leave it on an entered machine with its dialogs
 * closed. SpinOnce presses spin, waits for Idle and checks the credit balance against the spin's
 * cost, win and level grants. Thrown collects the exceptions the game logs during an action.
 * Seeding UnityEngine.Random makes each drawn outcome repeatable, and the asserts depend on the
 * seeds given.
 */
using System.Collections.Generic;
using System.Linq;
using Engine;
using Game.Tests.Start;
using UnityEngine;
using Xunit;

namespace Game.Tests.Jobs
{
	/// <summary>
	/// xUnit runs the tests of one collection one at a time; these tests share the engine's scene
	/// and singletons such as UserManager.Instance, so none may run beside another.
	/// </summary>
	[Collection("Engine")]
	public class SpinJobsTests
	{
		// From the start: the lobby, the machine's card, the machine scene with its UI.
		static SimpleMachineRoot OpenMachine(string machine, string tab = null)
		{
			GameRun.ToLobby();
			// Machines not on the lobby's default tab need their tab clicked first, as the video
			// machine's test does.
			if (tab != null)
			{
				Program.Click(tab);
			}
			// RunUntil gives false when its time runs out, so each wait is wrapped in Assert.True;
			// the click below needs the card object to exist.
			Assert.True(GameRun.RunUntil(() => Object.FindObjectsOfType<LobbyCard>().Any(c => c.name == "Card_" + machine)));
			Program.Click("Card_" + machine);
			SimpleMachineRoot root = null;
			// The assignment inside the condition keeps the root once found; the wait lasts until
			// its logic and machine UI are both set, since SpinOnce and the tests read them.
			Assert.True(GameRun.RunUntil(() => (root = Object.FindObjectOfType<SimpleMachineRoot>()) != null && root.Logic != null && root.UI.CurrentSlotMachineUI != null));
			// A condition that is never true makes RunUntil a plain wait of the full two seconds;
			// its result is ignored, and the dialogs that came up meanwhile are then closed so
			// later clicks reach the machine UI.
			GameRun.RunUntil(() => false, 2f);
			GameRun.CloseDialogs();
			return root;
		}

		static bool Idle(SimpleMachineRoot root)
		{
			// Both parts are needed: the reels can stop while the view still blocks UI actions,
			// for example during a win's presentation.
			return !root.MainMachineView.Reels.Any(r => r.IsSpinning) && !root.MainMachineView.IsBlockingUIActions();
		}

		// One spin through the spin button: the spin the machine computed, and the credits it left (with the grants of the
		// levels its XP passed).
		static Spin SpinOnce(SimpleMachineRoot root)
		{
			User user = UserManager.Instance.User;
			double before = user.Credits;
			int level = user.Level.LevelNum;
			Program.Click("SpinButton");
			// The spin is read right after the click, so the machine has it at the press, before
			// the reels stop.
			Spin spin = root.LastSpinResult.Spin;
			Assert.True(GameRun.RunUntil(() => Idle(root), 60f));
			// Sums the grants of levels above the level before the spin up to the level after it;
			// from level 1 to 3 that is the grants of levels 2 and 3, and with no level passed it
			// is 0.
			double grants = GameConfig.Instance.Levels.Where(l => l.LevelNum > level && l.LevelNum <= user.Level.LevelNum).Sum(l => l.CreditGrant);
			// SpinCost.Count is added, so a paid spin's cost is negative, as the respin test's
			// -100 shows.
			Assert.Equal(before + spin.Result.SpinCost.Count + spin.GetCreditsAwarded() + grants, user.Credits);
			return spin;
		}

		[Fact]
		public void ACardOpensItsMachineWhoseSpinPaysItsWinIntoTheCreditsAndTheBackButtonReturnsToTheLobby()
		{
			SimpleMachineRoot root = OpenMachine("Classic7s");
			SpinOnce(root);
			Spin spin = SpinOnce(root);
			for (int reel = 0; reel < root.MainMachineView.Reels.Count; reel++)
			{
				// The top three rows of each reel must show the symbols the spin result holds.
				for (int row = 0; row < 3; row++)
				{
					Assert.Equal(spin.Result.MachineSymbols[reel][row].Name, root.MainMachineView.Reels[reel].GetSymbolAtIndex(row).SymbolName);
				}
			}
			// "N0" groups thousands with no decimals, the format the credit display uses.
			string credits = UserManager.Instance.User.Credits.ToString("N0");
			Assert.True(GameRun.RunUntil(() => root.UI.CurrentSlotMachineUI.CreditDisplay.text == credits));
			Program.Click("BackButton");
			Assert.True(GameRun.RunUntil(() => Object.FindObjectOfType<LobbyOrthoLogic>() != null && Object.FindObjectOfType<SimpleMachineRoot>() == null));
		}
	
		[Fact]
		public void TheBetButtonsStepTheBetThroughTheLevelsBetsAndTheBetCounterShowsIt()
		{
			SimpleMachineRoot root = OpenMachine("Classic7s");
			User user = UserManager.Instance.User;
			double first = user.BetAmount;
			Program.Click("BetAddButton");
			Assert.True(user.BetAmount > first);
			Program.Click("BetMaxButton");
			double max = user.BetAmount;
			// The highest bet that the config opens at the player's level (level 1: 500, not 10,000).
			Assert.Equal(ConfigManager.Instance.GetBetsForLevel(user.Level.LevelNum).Max(b => b.BetAmount), max);
			// At the highest bet a further press of add leaves the bet unchanged.
			Program.Click("BetAddButton");
			Assert.Equal(max, user.BetAmount);
			Program.Click("BetSubtractButton");
			Assert.True(user.BetAmount < max);
			// The bet display shows the bet after subtract in the same "N0" format.
			Assert.Equal(user.BetAmount.ToString("N0"), root.UI.CurrentSlotMachineUI.BetDisplay.text);
			SpinOnce(root);
		}

		[Fact]
		public void TheFirstSpinsXpPassesLevelOneAndTheLevelUpDialogShowsItsReward()
		{
			SimpleMachineRoot root = OpenMachine("Classic7s");
			SpinOnce(root);
			User user = UserManager.Instance.User;
			// A new player starts this test at level 1, so one spin's XP must reach level 2.
			Assert.Equal(2, user.Level.LevelNum);
			LevelUpV3Dialog dialog = Object.FindObjectOfType<LevelUpV3Dialog>();
			// The level-up dialog's middle text is the new level's credit grant, unformatted.
			Assert.True(GameRun.RunUntil(() => dialog.RewardTextMiddle.text == user.Level.CreditGrant.ToString()));
			Assert.Equal("2", root.UI.CurrentSlotMachineUI.LevelUI.GetComponentsInChildren<tk2dTextMesh>().First(t => t.name == "LevelText").text);
		}

		[Fact]
		public void TooLittleCreditForTheBetOpensTheOutOfCreditsDialogAndTakesNothing()
		{
			SimpleMachineRoot root = OpenMachine("Classic7s");
			User user = UserManager.Instance.User;
			// One credit short of the bet.
			user.Credits = user.BetAmount - 1;
			Program.Click("SpinButton");
			// Neither credits nor the spin count change when the bet can't be paid.
			Assert.Equal(user.BetAmount - 1, user.Credits);
			Assert.Equal(0, root.SpinCount);
			// The served config's XPromoOOC experiment and cross promotion: the dialog shows the promotion's image, whose click closes it.
			OutOfCreditsDialogXPromo dialog = root.UI.DialogManager.GetCurrentDialogs().OfType<OutOfCreditsDialogXPromo>().Single();
			Assert.True(GameRun.RunUntil(() => dialog.CrossPromoSprite.gameObject.activeSelf));
			// A one-second wait before clicking the image.
			GameRun.RunUntil(() => false, 1f);
			Program.Click("CrossPromoImage");
			// Unity's == treats a destroyed object as null, so this waits for the dialog to be
			// destroyed.
			Assert.True(GameRun.RunUntil(() => dialog == null));
		}

		// The menu's help on a video machine opens the pay table made from its config: each symbol's pays at the lowest bet,
		// and a tab of its paylines; its close button closes it.
		[Fact]
		public void TheMenusHelpOpensAVideoMachinesPayTableWithItsPaysAtTheLowestBetAndItsPaylines()
		{
			SimpleMachineRoot root = OpenMachine("ExpandingWilds", "LobbyTab_Video");
			// Clicks whichever menu button is active in the hierarchy.
			Program.Click(root.UI.CurrentSlotMachineUI.MenuButtonSM.gameObject.activeInHierarchy ? "MenuButtonSM" : "MenuButton");
			Assert.True(GameRun.RunUntil(() => GameRun.Shown("HelpButton")));
			Program.Click("HelpButton");
			AutoInfoPaylinesDialog dialog = null;
			Assert.True(GameRun.RunUntil(() => (dialog = GameRun.Active<AutoInfoPaylinesDialog>()) != null));
			Program.Click("PayoutsButton");
			SlotConfig config = root.Logic.PrimaryMachine.Config;
			// The payout for five Sevens.
			Payout seven = config.Payouts.Single(p => p.Symbol.Name == "Seven" && p.Count == 5);
			// Scaled by the first bet the config lists for level 1, the bet the pay table is
			// expected to show.
			double pay = seven.GetScaledPayout(ConfigManager.Instance.GetBetsForLevel(1)[0].BetAmount, UserManager.Instance.User).Count;
			AutoPayoutElement box = dialog.PayoutsPane.GetComponentsInChildren<AutoPayoutElement>().Single(e => e.GetComponentInChildren<SimpleSymbol>().SymbolName == "Seven");
			// One row of the Seven box must read "5 =" and that scaled pay in "N0" format.
			Assert.Contains(box.GetComponentsInChildren<PayoutText>(), t => t.Count.text == "5 =" && t.Payout.text == pay.ToString("N0"));
			Program.Click("PaylinesButton");
			// One payline element per payline in the config.
			Assert.Equal(config.Paylines.Count, dialog.PaylinesPane.GetComponentsInChildren<AutoPaylineElement>().Length);
			Program.Click("PayTableCloseButton");
			Assert.True(GameRun.RunUntil(() => dialog == null));
		}

		// The win counter shows each spin's own win, its paying line, and after a losing spin 0 with no payline text; on the
		// respin machine, whose respins add their win to it, it does not climb from spin to spin.
		[Fact]
		public void TheWinCounterShowsEachSpinsOwnWinAndALosingSpinClearsItAndThePaylineText()
		{
			SimpleMachineRoot root = OpenMachine("Respin7s");
			SimpleMachineView view = root.MainMachineView;
			// Set once a losing spin follows a winning one; the test needs such a pair within its
			// twelve unseeded spins.
			bool lossAfterWin = false;
			double last = 0;
			for (int i = 0; i < 12; i++)
			{
				double won = SpinOnce(root).GetCreditsAwarded();
				// The display must equal this spin's own award, not a running total, so a loss
				// right after a win shows "0".
				Assert.True(GameRun.RunUntil(() => root.UI.CurrentSlotMachineUI.WinDisplay.text == won.ToString("N0")));
				if (won > 0)
				{
					Assert.Contains(view.Paylines.Lines, line => line.activeSelf);
				}
				else
				{
					Assert.Equal("", view.PaylineText.text);
					// last holds the previous spin's award.
					lossAfterWin |= last > 0;
				}
				last = won;
			}
			Assert.True(lossAfterWin);
		}

		// The multi-game machine (its card under the Classic tab, pages along): the bet shows times its three machines; each
		// spin shows each machine's symbols on its own reels and pays each machine's line as its config pays it; too little
		// credit for all three opens the out-of-credits dialog and takes nothing; the lobby button returns to the lobby.
		[Fact]
		public void TheMultiGameMachineSpinsEachMachineOnItsOwnReelsAndPaysEachAtTheBetTimesTheirNumber()
		{
			GameRun.ToLobby();
			Program.Click("LobbyTab_Classic");
			// Turns up to ten pages, stopping as soon as the card is shown.
			for (int i = 0; i < 10 && !GameRun.Shown("Card_TriplePlay7s"); i++)
			{
				Program.Click("NextPageButton");
				GameRun.RunUntil(() => false, 1f);
			}
			Program.Click("Card_TriplePlay7s");
			MultiMachineRoot root = null;
			Assert.True(GameRun.RunUntil(() => (root = Object.FindObjectOfType<MultiMachineRoot>()) != null && root.MultiLogic != null));
			GameRun.RunUntil(() => false, 2f);
			GameRun.CloseDialogs();
			User user = UserManager.Instance.User;
			BaseMachineSpecificUI ui = root.UI.CurrentSlotMachineUI;
			// The bet display shows three times the player's bet, one bet per machine.
			Assert.Equal((3 * user.BetAmount).ToString("N0"), ui.BetDisplay.text);
			UnityEngine.Random.InitState(5);
			List<Spin> all = new List<Spin>();
			for (int n = 0; n < 3; n++)
			{
				double before = user.Credits;
				int level = user.Level.LevelNum;
				Program.Click("SpinButton");
				// Spins holds one spin per machine, read right after the click.
				List<Spin> spins = root.Spins;
				// Waits until all three views can spin again and none of their reels turns.
				Assert.True(GameRun.RunUntil(() => root.MachineViews.All(v => v.CanSpin() && !v.Reels.Any(r => r.IsSpinning)), 60f));
				double grants = GameConfig.Instance.Levels.Where(l => l.LevelNum > level && l.LevelNum <= user.Level.LevelNum).Sum(l => l.CreditGrant);
				// Each machine is charged the first spin's bet; with a bet of 100, wins of 0, 200
				// and 0 and no level passed, the credits end 300 lower and 200 higher.
				Assert.Equal(before - 3 * spins[0].BetAmount + spins.Sum(s => s.GetCreditsAwarded()) + grants, user.Credits);
				Assert.True(GameRun.RunUntil(() => ui.WinDisplay.text == spins.Sum(s => s.GetCreditsAwarded()).ToString("N0") && ui.CreditDisplay.text == user.Credits.ToString("N0")));
				for (int m = 0; m < 3; m++)
				{
					// A machine's award is its payouts' sum times its bet: a payout of 5 at a bet
					// of 100 awards 500.
					Assert.Equal(spins[m].Result.Winnings.Sum(w => w.Payout.Amount) * spins[m].BetAmount, spins[m].GetCreditsAwarded());
					for (int reel = 0; reel < 3; reel++)
					{
						// Only the middle row (index 1) of each of a machine's three reels is
						// compared.
						Assert.Equal(spins[m].Result.MachineSymbols[reel][1].Name, root.MachineViews[m].Reels[reel].GetSymbolAtIndex(1).SymbolName);
					}
				}
				all.AddRange(spins);
			}
			// Across the nine spins of the three presses at least one must win and one must lose.
			Assert.Contains(all, s => s.GetCreditsAwarded() > 0);
			Assert.Contains(all, s => s.GetCreditsAwarded() == 0);
			// One credit short of the three bets together.
			user.Credits = 3 * user.BetAmount - 1;
			Program.Click("SpinButton");
			Assert.Equal(3 * user.BetAmount - 1, user.Credits);
			Assert.Contains(root.UI.DialogManager.GetCurrentDialogs(), d => d is OutOfCreditsDialogV2);
			GameRun.CloseDialogs();
			Program.Click("LobbyButton");
			Assert.True(GameRun.RunUntil(() => Object.FindObjectOfType<LobbyOrthoLogic>() != null && Object.FindObjectOfType<MultiMachineRoot>() == null));
		}

		[Fact]
		public void TheInfoButtonShowsThePayTableAndItsPlayButtonClosesIt()
		{
			SimpleMachineRoot root = OpenMachine("Classic7s");
			Program.Click("InfoButton");
			IndividualMachineInfoDialog dialog = root.UI.DialogManager.GetCurrentDialogs().OfType<IndividualMachineInfoDialog>().Single();
			Payout seven = root.Logic.PrimaryMachine.Config.Payouts.First(p => p.Symbol.Name == "Seven");
			// The text mesh named "Pays " plus the payout's key, searched among inactive children
			// too, shows the amount in credit format.
			Assert.Equal(seven.Amount.CreditFormat(), dialog.GetComponentsInChildren<tk2dTextMesh>(true).First(t => t.name == "Pays " + seven.Key).text);
			Program.Click("InfoPlayButton");
			Assert.True(GameRun.RunUntil(() => dialog == null));
		}

		[Fact]
		public void AWinOfOverTwentyFiveBetsIsCelebratedAsAMegaWinCountingUpTheAmount()
		{
			SimpleMachineRoot root = OpenMachine("Classic7s");
			// The test relies on this seed giving the first spin a win of at least 25 bets.
			UnityEngine.Random.InitState(1813);
			Program.Click("SpinButton");
			double won = root.LastSpinResult.Spin.GetCreditsAwarded();
			Assert.True(won >= 25 * root.LastSpinResult.Spin.BetAmount);
			CreditAmountTarget amount = null;
			// The counting text is the CreditAmountTarget whose parent's name starts with
			// "MegaWin".
			Assert.True(GameRun.RunUntil(() => (amount = root.MainMachineView.GetComponentsInChildren<CreditAmountTarget>().FirstOrDefault(a => a.transform.parent.name.StartsWith("MegaWin"))) != null));
			// It counts up until it shows the whole win.
			Assert.True(GameRun.RunUntil(() => amount.TextField.text == won.ToString("N0")));
			// The celebration ends when its counter is destroyed and the machine is idle.
			Assert.True(GameRun.RunUntil(() => amount == null && Idle(root), 60f));
		}

		// The spin button held for a second (the host's hold) starts the auto spins; a press of the button stops them.
		[Fact]
		public void TheSpinButtonHeldForASecondSpinsOnByItselfUntilItIsPressedAgain()
		{
			SimpleMachineRoot root = OpenMachine("Classic7s");
			// A hold of 1.2 seconds passes the one-second threshold that starts the auto spins.
			Program.Run("hold SpinButton 1.2");
			MultiStateImageButton button = ((ClassicMachineSpecificUI)root.UI.CurrentSlotMachineUI).SpinImageButton;
			Assert.True(GameRun.RunUntil(() => root.SpinCount >= 4, 60f));
			Assert.Equal((int)ClassicSpinButtonUI.States.Autospin, button.State);
			// The session's auto spin count is one less than the spin count: after four spins it
			// reads 3.
			Assert.Equal(root.SpinCount - 1, UserManager.Instance.User.GetResource("Classic7s_AutoSpinCountSession").Count);
			Program.Click("SpinButton");
			// The press stops auto spinning at once, and the button leaves its auto spin state.
			Assert.False(root.AutoSpinning);
			Assert.Equal(0, button.State);
			Assert.True(GameRun.RunUntil(() => Idle(root), 60f));
			int spins = root.SpinCount;
			// Five more seconds of frames must add no spin.
			GameRun.RunUntil(() => false, 5f);
			Assert.Equal(spins, root.SpinCount);
		}

		// The free spins' wins add up: the summary counts up their sum, which the credits got.
		[Fact]
		public void ThreeBonusSymbolsGiveFiveFreeSpinsCountedDownOnTheirOwnReelsAndTheSummaryShowsTheSumOfTheirWins()
		{
			SimpleMachineRoot root = OpenMachine("FreeSpins7s");
			User user = UserManager.Instance.User;
			double credits = user.Credits;
			int level = user.Level.LevelNum;
			// The test relies on this seed landing the three bonus symbols on the first spin.
			UnityEngine.Random.InitState(74);
			Program.Click("SpinButton");
			Spin trigger = root.LastSpinResult.Spin;
			// The trigger grants five free spins as a resource of the player.
			Assert.Equal(5, user.GetResource("FreeSpins7sFreeSpin").Count);
			SimpleMachineFeature reels = root.SecondaryMachines[0].View;
			MinimalBottomUI bar = (MinimalBottomUI)root.UI.CurrentSlotMachineUI.BottomUIOverride;
			// The free spins run on the first secondary machine's reels, and the bottom bar's
			// label reads "BONUS" while they do.
			Assert.True(GameRun.RunUntil(() => reels.gameObject.activeSelf && bar.WinFrameLabelText.text == "BONUS", 60f));
			List<Spin> spins = new List<Spin>();
			CreditAmountTarget summary = null;
			Assert.True(GameRun.RunUntil(() =>
			{
				// Runs each frame: a spin stays the last one over many frames, so Contains keeps
				// each secondary spin from being recorded twice.
				if (!root.LastSpinResult.IsPrimaryMachine && !spins.Contains(root.LastSpinResult.Spin))
				{
					spins.Add(root.LastSpinResult.Spin);
				}
				// The wait ends once the summary's counting text, named from "FreeSpinsSummary",
				// exists.
				return (summary = Object.FindObjectsOfType<CreditAmountTarget>().FirstOrDefault(c => c.name.StartsWith("FreeSpinsSummary"))) != null;
			}, 120f));
			Assert.Equal(5, spins.Count);
			double won = spins.Sum(s => s.GetCreditsAwarded());
			// More than one free spin must pay, so the summary is a sum and not one spin's win.
			Assert.True(spins.Count(s => s.GetCreditsAwarded() > 0) > 1);
			Assert.True(GameRun.RunUntil(() => summary.TextField.text == won.ToString("N0")));
			Assert.True(GameRun.RunUntil(() => !reels.gameObject.activeSelf && Idle(root), 60f));
			// All five free spins are used up.
			Assert.Equal(0, user.GetResource("FreeSpins7sFreeSpin").Count);
			double grants = GameConfig.Instance.Levels.Where(l => l.LevelNum > level && l.LevelNum <= user.Level.LevelNum).Sum(l => l.CreditGrant);
			// No cost term appears for the free spins: the credits change by the trigger's cost
			// and win, the free spins' wins and any level grants.
			Assert.Equal(credits + trigger.Result.SpinCost.Count + trigger.GetCreditsAwarded() + won + grants, user.Credits);
		}

		[Fact]
		public void TheProgressiveMachineOffersItsQualifyingBetWhoseSpinsGrowTheJackpotUntilItIsWonAndStartsAgain()
		{
			GameRun.ToLobby();
			Program.Click("Card_Jackpot7s");
			SimpleProgressiveBetDialog dialog = null;
			Assert.True(GameRun.RunUntil(() => (dialog = Object.FindObjectOfType<SimpleProgressiveBetDialog>()) != null));
			// The qualifying bet offered is 250.
			Assert.Equal("250", dialog.QualifyingBtn.GetComponentInChildren<tk2dTextMesh>().text);
			Program.Click("QualifyingBetButton");
			GameRun.CloseDialogs();
			SimpleMachineRoot root = Object.FindObjectOfType<SimpleMachineRoot>();
			User user = UserManager.Instance.User;
			Assert.Equal(250, user.BetAmount);
			tk2dTextMesh meter = root.UI.CurrentSlotMachineUI.GrandJackpot;
			// The grand jackpot meter starts at 100,000.
			Assert.True(GameRun.RunUntil(() => meter.text == "100,000"));
			UnityEngine.Random.InitState(2);
			SpinOnce(root);
			// One qualifying spin grows the meter by 25.
			Assert.True(GameRun.RunUntil(() => meter.text == "100,025"));
			UnityEngine.Random.InitState(1);
			Spin spin = SpinOnce(root);
			// The jackpot paid is 100,000 plus 25 for each of the two qualifying spins, the
			// winning spin's share included.
			Assert.Equal(100050, spin.Result.Winnings.OfType<WinningProgressiveJackpot>().Single().Reward.Count);
			Assert.True(GameRun.RunUntil(() => root.UI.CurrentSlotMachineUI.WinDisplay.text == spin.GetCreditsAwarded().ToString("N0")));
			// After the win the meter starts again at 100,000.
			Assert.True(GameRun.RunUntil(() => meter.text == "100,000"));
		}

		// The free spins machine lays its own minimal bottom bar over the machine UI.
		[Fact]
		public void TheMinimalBottomBarShowsTheBetAndTheLastWinAndItsTurboButtonTurnsTurboSpinsOn()
		{
			SimpleMachineRoot root = OpenMachine("FreeSpins7s");
			MinimalBottomUI bar = (MinimalBottomUI)root.UI.CurrentSlotMachineUI.BottomUIOverride;
			Assert.Equal("3 BONUS PAY 5 FREE SPINS", bar.InfoText.text);
			// The bar shows the player's bet of 100.
			Assert.Equal("100", bar.BetDisplay.text);
			Program.Click("TurboButtonContainer");
			Assert.True(UserManager.Instance.User.TurboSpin);
			// Turbo on shows the on button and hides the off button.
			Assert.True(bar.TurboButtonOn.gameObject.activeSelf && !bar.TurboButtonOff.gameObject.activeSelf);
			UnityEngine.Random.InitState(2);
			Program.Click("SpinButton");
			string won = root.LastSpinResult.Spin.GetCreditsAwarded().ToString("N0");
			// Both the win display and the win frame show the spin's win, and the frame's label
			// reads "LAST WIN".
			Assert.True(GameRun.RunUntil(() => bar.WinDisplay.text == won && bar.WinDisplayContainer.activeSelf && bar.WinFrameWinText.text == won && bar.WinFrameLabelText.text == "LAST WIN"));
			Assert.True(GameRun.RunUntil(() => Idle(root)));
		}

		[Fact]
		public void BelowTheQualifyingBetTheJackpotLineNeitherPaysNorGrowsTheJackpot()
		{
			GameRun.ToLobby();
			Program.Click("Card_Jackpot7s");
			Assert.True(GameRun.RunUntil(() => Object.FindObjectOfType<SimpleProgressiveBetDialog>() != null));
			Program.Click("NonQualifyingBetButton");
			GameRun.CloseDialogs();
			SimpleMachineRoot root = Object.FindObjectOfType<SimpleMachineRoot>();
			// The non-qualifying choice leaves the bet at 100, below the 250 the toaster below
			// names.
			Assert.Equal(100, UserManager.Instance.User.BetAmount);
			Assert.Equal("Min Bet: 250", root.UI.CurrentSlotMachineUI.RedProgressiveToasterBetText.text);
			UnityEngine.Random.InitState(1);
			Spin spin = SpinOnce(root);
			// The seeded spin must land a Jackpot symbol, yet no progressive jackpot is among its
			// winnings.
			Assert.Contains(spin.Result.MachineSymbols, reel => reel.Any(s => s.Name == "Jackpot"));
			Assert.Empty(spin.Result.Winnings.OfType<WinningProgressiveJackpot>());
			// The stored grand jackpot stays at 100,000: a spin below the qualifying bet does not
			// grow it.
			Assert.Equal(100000, UserManager.Instance.User.GetJackpot("Jackpot7s", "GrandJackpot", 0));
		}

		[Fact]
		public void AReelFullOfWildsLocksForTwoFreeRespinsThatTheRespinCounterCountsDown()
		{
			SimpleMachineRoot root = OpenMachine("Respin7s");
			UnityEngine.Random.InitState(11);
			// The seeded first spin is paid, its cost -100 at the bet of 100, and fills a reel
			// with wilds.
			Assert.Equal(-100, SpinOnce(root).Result.SpinCost.Count);
			// Exactly one reel is locked on this machine.
			LockedReelBuff locked = UserManager.Instance.User.BuffManager.GetLockedReels("Respin7s", null).Single();
			RespinCounterDialog counter = Object.FindObjectOfType<RespinCounterDialog>();
			Assert.Equal("2", counter.RewardTextMiddle.text);
			// Counts the two respins down: each costs nothing, the locked reel stops where the
			// buff holds it, and the counter goes from 2 to 1 and then 0.
			for (int left = 1; left >= 0; left--)
			{
				Spin respin = SpinOnce(root);
				Assert.Equal(0, respin.Result.SpinCost.Count);
				Assert.Equal(locked.Stop, respin.Result.FinalPositions[locked.ReelIndex]);
				Assert.Equal(left.ToString(), counter.RewardTextMiddle.text);
			}
			// After the last respin the counter dialog is destroyed, and the next spin is paid
			// again.
			Assert.True(GameRun.RunUntil(() => counter == null));
			Assert.Equal(-100, SpinOnce(root).Result.SpinCost.Count);
		}

		// From the lobby's Classic tab and its next page into a classic (GameLogic) machine.
		static GameLogic OpenClassic(string machine)
		{
			GameRun.ToLobby();
			Program.Click("LobbyTab_Classic");
			// A one-second wait before turning to the tab's next page.
			GameRun.RunUntil(() => false, 1f);
			Program.Click("NextPageButton");
			// These classic machines' cards are on the Classic tab's second page.
			Assert.True(GameRun.RunUntil(() => GameRun.Shown("Card_" + machine), 5f));
			Program.Click("Card_" + machine);
			GameLogic logic = null;
			// Entry is done when the logic exists and its main slot has a state machine, within 30
			// seconds.
			Assert.True(GameRun.RunUntil(() => (logic = Object.FindObjectOfType<GameLogic>()) != null && logic.MainSlot.GetStateMachine() != null, 30f));
			GameRun.RunUntil(() => false, 2f);
			GameRun.CloseDialogs();
			return logic;
		}

		// The exceptions that the game logs while the action runs (the host's click logs what its handlers throw).
		static List<string> Thrown(System.Action action)
		{
			List<string> thrown = new List<string>();
			// Only messages of LogType.Exception are kept; other log lines pass by.
			Application.LogCallback log = (message, trace, type) =>
			{
				if (type == LogType.Exception)
				{
					thrown.Add(message);
				}
			};
			// The handler is attached just for the action's run, so exceptions logged before or
			// after it are not collected.
			Application.logMessageReceived += log;
			action();
			Application.logMessageReceived -= log;
			return thrown;
		}

		[Fact]
		public void AClassicMachinesWinningSpinShowsItsLineAndAMegaWinThenItsXpAndTheNewLevelsReward()
		{
			GameLogic logic = OpenClassic("PickAPrize");
			SlotMachineView view = (SlotMachineView)logic.MainSlot;
			BaseMachineSpecificUI ui = logic.UI.CurrentSlotMachineUI;
			User user = UserManager.Instance.User;
			double credits = user.Credits;
			UnityEngine.Random.InitState(57);
			Program.Click("SpinButton");
			// The classic machine keeps its spin on the main slot's state machine, read right
			// after the click.
			Spin spin = ((SlotsStateMachine)view.GetStateMachine()).LastSpin;
			// The seeded spin must win on exactly one line, worth at least 25 bets.
			WinningLine line = spin.Result.Winnings.OfType<WinningLine>().Single();
			Assert.True(spin.GetCreditsAwarded() >= 25 * spin.BetAmount);
			Assert.True(GameRun.RunUntil(() => logic.UI.BigWin.Mega.gameObject.activeSelf, 10f));
			for (int reel = 0; reel < view.Reels.Count; reel++)
			{
				// Each reel's rows 0 to 2 must show its column of the result's symbols.
				Assert.Equal(spin.Result.MachineSymbols[reel].Select(sym => sym.Name), Enumerable.Range(0, 3).Select(row => view.Reels[reel].GetSymbolAtRelative(row).Symbol.Name));
			}
			// The payline's win display shows the line's reward unformatted.
			Assert.True(GameRun.RunUntil(() => view.PaylineWinDisplay.gameObject.activeSelf && view.PaylineWinDisplay.text == line.Reward.Count.ToString(), 10f));
			LevelUpV3Dialog dialog = Object.FindObjectOfType<LevelUpV3Dialog>();
			Assert.True(GameRun.RunUntil(() => dialog.RewardTextMiddle.text == user.Level.CreditGrant.ToString(), 10f));
			Assert.True(GameRun.RunUntil(() => ui.LevelUI.GetComponentsInChildren<tk2dTextMesh>().First(t => t.name == "LevelText").text == "2"));
			// One level's grant is added, since the spin passes level 1 to level 2 only.
			Assert.Equal(credits + spin.Result.SpinCost.Count + spin.GetCreditsAwarded() + user.Level.CreditGrant, user.Credits);
			Assert.True(GameRun.RunUntil(() => ui.WinDisplay.text == spin.GetCreditsAwarded().ToString("N0") && ui.CreditDisplay.text == user.Credits.ToString("N0"), 60f));
			// A losing spin after the win shows the win counter as the entry shows it.
			Assert.True(GameRun.RunUntil(() => view.GetStateMachine().CurrentState is IdleGameState, 60f));
			GameRun.CloseDialogs();
			UnityEngine.Random.InitState(1);
			Program.Click("SpinButton");
			// Seed 1 gives a spin with no winnings at all.
			Assert.Empty(((SlotsStateMachine)view.GetStateMachine()).LastSpin.Result.Winnings);
			Assert.True(GameRun.RunUntil(() => view.GetStateMachine().CurrentState is IdleGameState, 60f));
			Assert.Equal("0", ui.WinDisplay.text);
		}

		[Fact]
		public void AClassicMachinesMaxBetSetsTheLevelsHighestBet()
		{
			GameLogic logic = OpenClassic("MoneyBags");
			// The click must log no exception.
			Assert.Empty(Thrown(() => Program.Click("BetMaxButton")));
			// The highest bet is the last of the logic's possible bets.
			double max = logic.GetPossibleBets().Last().BetAmount;
			Assert.Equal(max, UserManager.Instance.User.BetAmount);
			Assert.Equal(max.ToString("N0"), logic.UI.CurrentSlotMachineUI.BetDisplay.text);
		}

		// The spin button does nothing while the bonus screen is up (nor does its hold, a second later).
		[Fact]
		public void AClassicMachinesSpinButtonIsIgnoredWhileItsBonusScreenIsUp()
		{
			GameLogic logic = OpenClassic("PickAPrize");
			// Spins up to twenty times, each waiting up to eight seconds, until the bonus screen
			// comes up.
			for (int i = 0; i < 20 && logic.CurrentScreen != logic.Bonus; i++)
			{
				Program.Click("SpinButton");
				GameRun.RunUntil(() => logic.CurrentScreen == logic.Bonus, 8f);
			}
			// The spin that led to the bonus screen, kept to compare after the ignored press.
			Spin spin = ((SlotsStateMachine)logic.MainSlot.GetStateMachine()).LastSpin;
			Assert.Empty(Thrown(() =>
			{
				Program.Click("SpinButton");
				GameRun.RunUntil(() => false, 2f);
			}));
			Assert.Equal(logic.Bonus, logic.CurrentScreen);
			// The same spin object remains, so the press started no new spin.
			Assert.Same(spin, ((SlotsStateMachine)logic.MainSlot.GetStateMachine()).LastSpin);
			// The main slot's state machine stays in its wait state.
			Assert.IsType<WaitGameState>(logic.MainSlot.GetStateMachine().CurrentState);
		}

		// Three FreeSpin scatters on the pyramid: the pick of a gate shows the five free spins won, which their own reels spin by
		// themselves under their counter; the summary shows what they won, and the machine's reels come back.
		[Fact]
		public void AClassicMachinesFreeSpinsRunUnderTheirCounterAfterThePickAndTheSummaryShowsTheirWins()
		{
			GameLogic logic = OpenClassic("Pyramid");
			User user = UserManager.Instance.User;
			UnityEngine.Random.InitState(74);
			Program.Click("SpinButton");
			// The seeded spin must land the scatters that bring up the gates.
			Assert.True(GameRun.RunUntil(() => GameRun.Shown("Gate2"), 20f));
			GameRun.RunUntil(() => false, 0.5f);
			Program.Click("Gate2");
			// The second option button shows the five free spins won.
			Assert.Equal("5", logic.Background.FreeSpinTransition.OptionButtons[1].GetComponentInChildren<tk2dTextMesh>().text);
			// Reseeds the draws for the free spins themselves.
			UnityEngine.Random.InitState(3);
			SlotMachineView reels = (SlotMachineView)logic.FreeSpinSlot;
			FreeSpinAmountTarget counter = reels.GetComponentInChildren<FreeSpinAmountTarget>(true);
			tk2dTextMesh summary = logic.UI.FreeSpinSummaryDialog.GetComponentInChildren<tk2dTextMesh>(true);
			List<Spin> spins = new List<Spin>();
			Assert.True(GameRun.RunUntil(() =>
			{
				// The free spin slot has no state machine until it starts, so a null one counts as
				// no spin yet.
				Spin last = reels.GetStateMachine() == null ? null : ((SlotsStateMachine)reels.GetStateMachine()).LastSpin;
				if (last != null && !spins.Contains(last))
				{
					spins.Add(last);
					// Each new spin's counter shows the spins left: 4 after the first, 0 after the
					// fifth.
					Assert.Equal((5 - spins.Count).ToString(), counter.Text.text);
				}
				// The wait ends once the summary's text starts with "You won".
				return summary.text != null && summary.text.StartsWith("You won");
			}, 120f));
			Assert.Equal(5, spins.Count);
			double won = spins.Sum(s => s.GetCreditsAwarded());
			Assert.True(won > 0);
			Assert.Equal("You won " + Util.CreditFormat(won, false, false, Util.DecimalFormat.OptionalDecimals) + " credits!", summary.text);
			// The main slot becomes the current screen again and idles.
			Assert.True(GameRun.RunUntil(() => logic.CurrentScreen == logic.MainSlot && logic.MainSlot.GetStateMachine().CurrentState is IdleGameState, 30f));
			// No free spin is left in the player's "FreeSpin" resource.
			Assert.Equal(0, user.GetResource("FreeSpin").Count);
		}
	}
}
