/*
 * Drives the game's economy through its UI as a player would. Helpers put a new player in the
 * lobby, the store or the classic machine, and each test clicks named buttons, waits on
 * GameRun.RunUntil for dialogs, then checks shown texts and the user's credits and resources.
 * Tests that expect a paid purchase set IAP.AllowNextPurchase before clicking buy; the first test
 * clicks without it and gets the failure. SaleOpens and Next close whatever dialogs are queued
 * ahead of the one awaited, and PaidPurchaseToOffer clicks through a purchase's follow-up dialogs
 * in the order they appear.
 */
using System.Linq;
using Assets.Payments;
using Engine;
using Game.Tests.Start;
using UnityEngine;
using Xunit;

namespace Game.Tests.Jobs
{
	// The economy's jobs from the start, as example/Host runs them.
	[Collection("Engine")]
	public class EconomyJobsTests
	{
		// A new player in the lobby, past the daily bonus and the game event, opens the store from the credit button.
		static VIPPurchaseDialog OpenStore()
		{
			GameRun.ToLobby();
			Program.Click("BuyButton");
			Assert.True(GameRun.RunUntil(() => GameRun.Active<VIPPurchaseDialog>() != null, 5f));
			return GameRun.Active<VIPPurchaseDialog>();
		}

		// A new player in the classic machine, past the lobby's and the machine's dialogs.
		static SimpleMachineRoot OpenMachine()
		{
			GameRun.ToLobby();
			Program.Click("Card_Classic7s");
			SimpleMachineRoot root = null;
			// The assignment inside the predicate keeps the root found; the wait also requires its
			// logic and machine UI, so callers get a machine that is ready to spin.
			Assert.True(GameRun.RunUntil(() => (root = GameRun.Active<SimpleMachineRoot>()) != null && root.Logic != null && root.UI.CurrentSlotMachineUI != null));
			GameRun.RunUntil(() => false, 2f);
			GameRun.CloseDialogs();
			return root;
		}

		// Back in the lobby the sale opens; the dialogs queued before it (a level-up's email request, an intervention) are closed.
		static bool SaleOpens()
		{
			return GameRun.RunUntil(() =>
			{
				// Each pass of the wait closes every active dialog except the sale, so queued
				// dialogs cannot hold the sale back.
				foreach (DialogView shown in UnityEngine.Object.FindObjectsOfType<DialogView>().Where(d => d.gameObject.activeInHierarchy && !(d is SaleDialog)).ToList())
				{
					shown.Close();
				}
				// The wait ends only once the sale's discount text is filled, so callers read a
				// populated dialog.
				return GameRun.Active<SaleDialog>() != null && GameRun.Active<SaleDialog>().PercentageDiscount.text != "";
			}, 30f);
		}

		static void Spin(SimpleMachineRoot root)
		{
			Program.Click("SpinButton");
			// A spin counts as done when no reel turns and nothing blocks the UI, allowing up to
			// 60 seconds.
			Assert.True(GameRun.RunUntil(() => !root.MainMachineView.Reels.Any(r => r.IsSpinning) && !root.MainMachineView.IsBlockingUIActions(), 60f));
		}

		// A paid purchase of the store's first package, its celebration, the running sweepstakes' email request and the VIP tier
		// it reached closed: the special offer follows.
		static SpecialOfferDialog PaidPurchaseToOffer()
		{
			OpenStore();
			IAP.AllowNextPurchase = true;
			// Buy6 buys the sixth package row, PackageRows[5] in the store dialog.
			Program.Click("Buy6");
			// The follow-ups come in this order: celebration, email request, VIP tier, then the
			// offer; each gets five seconds to show before its button is clicked.
			Assert.True(GameRun.RunUntil(() => GameRun.Shown("CelebrationCloseButton"), 5f));
			Program.Click("CelebrationCloseButton");
			Assert.True(GameRun.RunUntil(() => GameRun.Shown("EmailForfeitButton"), 5f));
			Program.Click("EmailForfeitButton");
			Assert.True(GameRun.RunUntil(() => GameRun.Shown("VIPCloseButton"), 5f));
			Program.Click("VIPCloseButton");
			Assert.True(GameRun.RunUntil(() => GameRun.Shown("OfferBuyButton"), 5f));
			return GameRun.Active<SpecialOfferDialog>();
		}

		[Fact]
		public void StoreShowsThePackagesAndAnUnpaidPurchaseLeavesTheCreditsWithItsFailureMessage()
		{
			VIPPurchaseDialog store = OpenStore();
			Assert.Equal("BRONZE VIP", store.LevelNameText.text);
			Assert.Equal("$4", store.PackageRows[5].ButtonDollarText.text);
			double credits = UserManager.Instance.User.Credits;
			Program.Click("Buy6");
			Assert.True(GameRun.RunUntil(() => GameRun.Shown("MessageCloseButton"), 5f));
			PurchaseExecutor executor = GameRun.Active<PurchaseExecutor>();
			Assert.Equal("PURCHASE FAILED", executor.MessageDialog.Title.text);
			// A failed purchase leaves the credits untouched and records credits_499 as the
			// cancelled package.
			Assert.Equal(credits, UserManager.Instance.User.Credits);
			Assert.Equal("credits_499", PlatformConstants.PurchaseManager.LastCancelledPackage.Name);
			Program.Click("MessageCloseButton");
			Assert.True(GameRun.RunUntil(() => GameRun.Active<PurchaseExecutor>() == null, 3f));
		}

		[Fact]
		public void PaidPurchaseIsCreditedAndCelebratedAndGrantsVIPPointsThatRaiseTheTier()
		{
			VIPPurchaseDialog store = OpenStore();
			double credits = UserManager.Instance.User.Credits;
			// The package's credits are read before buying, so the check below compares against
			// the store's own figure.
			double granted = store.PackageRows[5].Credits;
			IAP.AllowNextPurchase = true;
			Program.Click("Buy6");
			Assert.True(GameRun.RunUntil(() => GameRun.Shown("CelebrationCloseButton"), 5f));
			Assert.Equal(credits + granted, UserManager.Instance.User.Credits);
			Assert.Equal(string.Format("{0:n0}", granted), GameRun.Active<PurchaseCelebrationDialog>().CreditsText.text);
			// The purchase is recorded as 499, and its 500 VIP points lift the tier from 0 to 1,
			// which the config names Silver.
			Assert.Equal(499, UserManager.Instance.User.GetResource("LastPurchase").Count);
			Assert.Equal(500, VIPUserEx.GetVIPPoints(UserManager.Instance.User));
			Assert.Equal(1, VIPUserEx.CalculateVIPTier(UserManager.Instance.User));
			Assert.Equal("Silver", PlatformConstants.GetConfig<VIPConfig>().Tiers[1].Name);
		}

		// The lounge button (experiment VIPLobby) takes the player to the VIP lounge, whose VIP card shows the tier and
		// points that the player's purchase reached, beside the lounge's machine cards.
		[Fact]
		public void TheLoungeButtonEntersTheVIPLoungeWhoseCardShowsThePlayersTierAndPoints()
		{
			OpenStore();
			IAP.AllowNextPurchase = true;
			Program.Click("Buy6");
			Assert.True(GameRun.RunUntil(() => GameRun.Shown("CelebrationCloseButton"), 5f));
			GameRun.CloseDialogs();
			Program.Click("VIPLoungeButton");
			// The lounge is entered once a VIPLobbyLogic shows with no lounge button of its own.
			Assert.True(GameRun.RunUntil(() => GameRun.Active<VIPLobbyLogic>() != null && GameRun.Active<VIPLobbyLogic>().VIPLoungeButton == null, 30f));
			Assert.Equal(-1, UserManager.Instance.User.CurrentLobby);
			VIPLobbyView card = GameRun.Active<VIPLobbyView>();
			// The card's 500 points are those of the single purchase above.
			Assert.True(GameRun.RunUntil(() => card.PointsText.text == "500" && GameRun.Shown("Card_Classic7s"), 5f));
			Assert.Equal("SILVER VIP", card.Card.TierText.text);
		}

		[Fact]
		public void TheSaleOfLevelTwoOpensInTheLobbyWithItsExtraCreditsAndASalePackageIsCreditedWhenPaid()
		{
			SimpleMachineRoot root = OpenMachine();
			User user = UserManager.Instance.User;
			// At most five spins, stopping as soon as the player reaches level 2.
			for (int i = 0; i < 5 && user.Level.LevelNum < 2; i++)
			{
				Spin(root);
			}
			Program.Click("BackButton");
			Assert.True(SaleOpens());
			SaleDialog sale = GameRun.Active<SaleDialog>();
			Assert.Equal("LevelUpSale", SaleManager.Instance.ActiveSale.Key);
			Assert.Equal("50%", sale.PercentageDiscount.text);
			Assert.Equal("$4.99", sale.PurchaseButtons[0].GetComponent<GenericButton>().ButtonText);
			Assert.Equal("WAS $6.99", sale.WasCost[0].text);
			// A timer starting with "23:5" marks a 24-hour sale that has just begun, both in the
			// dialog and on the lobby.
			Assert.StartsWith("23:5", sale.SaleTimer.text);
			Assert.StartsWith("23:5", Object.FindObjectOfType<SaleLobbyLogic>().SaleTimer.text);
			double credits = user.Credits;
			IAP.AllowNextPurchase = true;
			Program.Click("SaleBuy1");
			Assert.True(GameRun.RunUntil(() => GameRun.Shown("CelebrationCloseButton"), 5f));
			// The credits gained must equal the first package's credit text in N0 format, for
			// example 1,234,567.
			Assert.Equal(sale.CreditAmount[0].text, (user.Credits - credits).ToString("N0"));
		}

		[Fact]
		public void APaidPurchaseIsFollowedByTheSpecialOfferOfItsPackageWithExtraCredits()
		{
			SpecialOfferDialog offer = PaidPurchaseToOffer();
			Assert.Equal("50", offer.PercentageDiscount.text);
			Assert.Equal("3,145,000", offer.CreditAmount.text);
			// The prices are shown split into dollar and cent texts, so they are joined before
			// comparing.
			Assert.Equal("$14.99", offer.WasDollarCost.text + offer.WasCentCost.text);
			Assert.Equal("$9.99", offer.NowDollarCost.text + offer.NowCentCost.text);
			Program.Click("OfferCloseButton");
			Assert.True(GameRun.RunUntil(() => GameRun.Active<SpecialOfferDialog>() == null, 3f));
			// Closing the offer leaves ThankYouOffer recorded as the last active offer.
			Assert.Equal("ThankYouOffer", SpecialOfferManager.Instance.LastActiveOffer.Key);
		}

		[Fact]
		public void AtLevelThreeTheLobbyOpensTheSpecialDealWhoseButtonAndTimerStandInForTheBuyButton()
		{
			SimpleMachineRoot root = OpenMachine();
			for (int i = 0; i < 10 && UserManager.Instance.User.Level.LevelNum < 3; i++)
			{
				Spin(root);
			}
			Program.Click("BackButton");
			Assert.True(SaleOpens());
			// The sale shows first; only after it is closed does the special deal appear.
			Program.Click("SaleCloseButton");
			Assert.True(GameRun.RunUntil(() => GameRun.Shown("OfferBuyButton"), 10f));
			SpecialDealDialog deal = GameRun.Active<SpecialDealDialog>();
			Assert.Equal("100", deal.PercentageDiscount.text);
			Assert.Equal("$9.99", deal.WasDollarCost.text + deal.WasCentCost.text);
			Assert.Equal("$4.99", deal.NowDollarCost.text + deal.NowCentCost.text);
			// "59:" marks a one-hour timer that has just started.
			Assert.StartsWith("59:", deal.Timer.Text.text);
			// While the deal runs, its buttons take the place of the lobby's BuyButton.
			Assert.True(GameRun.Shown("DealButton") && GameRun.Shown("BuyWithDealButton"));
			Assert.False(GameRun.Shown("BuyButton"));
			Program.Click("OfferCloseButton");
			Assert.True(GameRun.RunUntil(() => GameRun.Active<SpecialDealDialog>() == null, 3f));
			// The deal's lobby button reopens the dialog after it has been closed.
			Program.Click("DealButton");
			Assert.True(GameRun.RunUntil(() => GameRun.Active<SpecialDealDialog>() != null, 3f));
		}

		[Fact]
		public void SpinsFillThePiggyBankWhoseButtonOffersItsCreditsAndAPaidPurchaseCollectsThem()
		{
			SimpleMachineRoot root = OpenMachine();
			User user = UserManager.Instance.User;
			Spin(root);
			Spin(root);
			double bank = user.MoneyInThePiggyBank;
			// Each spin adds a tenth of the bet, so two spins give 0.2 × bet, 20 at a bet of 100;
			// six decimals absorb floating-point error.
			Assert.Equal(2 * user.BetAmount * 0.1, bank, 6);
			GameRun.CloseDialogs();
			Program.Click("PiggyBankButton");
			Assert.True(GameRun.RunUntil(() => GameRun.Shown("PiggyBuyButton"), 5f));
			PiggyBankCollectDialog dialog = GameRun.Active<PiggyBankCollectDialog>();
			Assert.Equal(bank.ToString("n0"), dialog.AmountText.text);
			Assert.Equal("$2.99", dialog.PriceText.text);
			double credits = user.Credits;
			IAP.AllowNextPurchase = true;
			Program.Click("PiggyBuyButton");
			Assert.True(GameRun.RunUntil(() => GameRun.Shown("CelebrationCloseButton"), 5f));
			// Paying collects the whole bank into the credits, empties it and counts one
			// piggybank_299 purchase.
			Assert.Equal(credits + bank, user.Credits);
			Assert.Equal(0, user.MoneyInThePiggyBank);
			Assert.Equal(1, user.PiggyBanksPurchased["piggybank_299"]);
		}

		[Fact]
		public void TheSpecialOffersTokenSpinsTheSweetenerWheelThatPaysASliceOfThePurchase()
		{
			PaidPurchaseToOffer();
			User user = UserManager.Instance.User;
			IAP.AllowNextPurchase = true;
			Program.Click("OfferBuyButton");
			Assert.True(GameRun.RunUntil(() => GameRun.Shown("CelebrationCloseButton"), 5f));
			// Buying the offer grants one sweetener token, which the wheel below spends.
			Assert.Equal(1, user.GetResource("PurchaseSweetenerToken").Count);
			Program.Click("CelebrationCloseButton");
			Assert.True(GameRun.RunUntil(() => GameRun.Shown("WheelSpinButton"), 5f));
			WheelPurchaseSweetener wheel = GameRun.Active<WheelPurchaseSweetener>();
			Assert.Equal("3,145,000", wheel.PurchaseAmount.text);
			double credits = user.Credits;
			Program.Click("WheelSpinButton");
			Assert.True(GameRun.RunUntil(() => GameRun.Shown("WheelCloseButton"), 30f));
			double won = user.Credits - credits;
			// The wheel pays a quarter, half or all of the 3,145,000 purchase: 786,250, 1,572,500
			// or 3,145,000.
			Assert.Contains(won / 3145000, new[] { 0.25, 0.5, 1 });
			Assert.Equal(won.ToString("N0"), wheel.WinText.text);
			Assert.Equal(0, user.GetResource("PurchaseSweetenerToken").Count);
			Program.Click("WheelCloseButton");
			Assert.True(GameRun.RunUntil(() => GameRun.Active<WheelPurchaseSweetener>() == null, 3f));
		}

		// The scratcher event grants its free tickets once a day; its intro dialog shows at the start, and the lobby's
		// button opens the event dialog with the player's tickets.
		[Fact]
		public void TheScratcherEventGrantsItsFreeTicketsOnceADayAndItsButtonShowsThem()
		{
			GameRun.Start();
			// A fresh start first shows the collect dialog, then the sweepstakes, then the
			// scratcher intro.
			Assert.True(GameRun.RunUntil(() => GameRun.Shown("CollectButton"), 60f));
			Program.Click("CollectButton");
			Assert.True(GameRun.RunUntil(() => GameRun.Shown("SweepstakesCloseButton")));
			Program.Click("SweepstakesCloseButton");
			Assert.True(GameRun.RunUntil(() => GameRun.Shown("DialogXButton")));
			GenericDialog intro = GameRun.Active<GenericDialog>();
			Assert.Equal("ScratcherIntroDialog(Clone)", intro.name);
			Assert.Equal("3 free Lucky Scratch tickets every day until 12/31/2030!", intro.BodyText.text);
			Program.Click("DialogXButton");
			GameRun.CloseDialogs();
			Program.Click("ScratcherButton");
			Assert.True(GameRun.RunUntil(() => GameRun.Shown("DialogOkButton"), 5f));
			Assert.Equal("Lucky Scratch", GameRun.Active<GenericDialog>().TitleText.text);
			Assert.Equal("You have 3 Lucky Scratch tickets.", GameRun.Active<GenericDialog>().BodyText.text);
			Program.Click("DialogOkButton");
			Assert.Null(GameRun.Active<GenericDialog>());
			// The user is saved before restarting; still holding 3 tickets after a same-day
			// restart shows no second grant.
			UserManager.Instance.Save(true);
			GameRun.Start(false);
			Assert.True(GameRun.RunUntil(() => GameRun.Shown("ScratcherButton"), 60f));
			Assert.Equal(3, UserManager.Instance.User.GetResource("Scratcher_LuckyScratch").Count);
		}

		// Runs until a dialog of the type shows, closing the others that show before it (the VIP tier, the offer) as the player would.
		static T Next<T>() where T : DialogView
		{
			// Each pass closes every other active dialog and gives the wanted one up to ten
			// seconds to show.
			Assert.True(GameRun.RunUntil(() =>
			{
				foreach (DialogView other in UnityEngine.Object.FindObjectsOfType<DialogView>().Where(d => d.gameObject.activeInHierarchy && !(d is T)).ToList())
				{
					other.Close();
				}
				return GameRun.Active<T>() != null;
			}, 10f));
			return GameRun.Active<T>();
		}

		// With the hourly bonus collected, the hourly machine offers another session for energy. Without energy the
		// dialog leads to the store's energy page; once a package is paid it asks again and spends the energy.
		[Fact]
		public void TheHourlyMachinesExtraSessionCostsEnergyWhichTheStoresEnergyPageSells()
		{
			GameRun.ToLobby();
			User user = UserManager.Instance.User;
			Program.Click("DailyBonusButton");
			GameRun.CloseDialogs();
			Program.Click("LobbyTab_Classic");
			Assert.True(GameRun.RunUntil(() => GameRun.Shown("Card_HourlyBonus"), 5f));
			Program.Click("Card_HourlyBonus");
			Assert.True(GameRun.RunUntil(() => GameRun.Shown("UnlockBonusSessionButton")));
			GameRun.CloseDialogs();
			Program.Click("UnlockBonusSessionButton");
			// With no energy the dialog's button offers to buy, leading to the store's energy
			// page.
			SpendEnergyDialog dialog = Next<SpendEnergyDialog>();
			Assert.Equal("Not enough Energy!", dialog.Title.text);
			Assert.Equal("Buy", dialog.ButtonText.text);
			Program.Click("EnergySpendButton");
			VIPPurchaseDialog store = Next<VIPPurchaseDialog>();
			// On this page the sixth row sells 10 energy instead of credits.
			Assert.Equal("10", store.PackageRows[5].CreditText.text);
			IAP.AllowNextPurchase = true;
			Program.Click("Buy6");
			Assert.True(GameRun.RunUntil(() => GameRun.Shown("CelebrationCloseButton"), 5f));
			Assert.Equal(10, user.GetResource("Energy").Count);
			// After the purchase the same dialog asks again, now priced at 1 energy.
			dialog = Next<SpendEnergyDialog>();
			Assert.Equal("Spin Again?", dialog.Title.text);
			Assert.Equal("1", dialog.ButtonText.text);
			Program.Click("EnergySpendButton");
			// Spending 1 of the 10 energy leaves 9, grants one bonus session and raises the next
			// cost to 2.
			Assert.Equal(9, user.GetResource("Energy").Count);
			Assert.Equal(1, user.GetResource("HourlyBonusSession").Count);
			Assert.Equal(2, MissionUtil.CurrentEnergyCost);
		}
	}
}
