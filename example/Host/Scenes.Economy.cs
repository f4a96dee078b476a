// The economy's part of the start: the store (buy page) with its package rows, the purchase executor with its message and
// celebration panels, the lobby's credit view with its buy and special deal buttons, the sale, special
// offer, piggy bank and VIP dialogs with their buttons, the machine UI's piggy bank, the purchase sweetener's wheel, and
// the lobby's sale and scratcher logic.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public static partial class Scenes
{
	const int StoreRows = 6;

	static partial void RegisterEconomy()
	{
		Resource("DialogPrefabs/VIPPurchaseDialog", Store, typeof(VIPPurchaseDialog));
		Resource("DialogPrefabs/VIPPurchaseDialog_2", Store, typeof(VIPDeluxePurchaseDialog));
		Resource("DialogPrefabs/VIPPurchaseDialog_3", Store, typeof(VIPDeluxePurchaseDialog));
		Resource("DialogPrefabs/VIPPurchaseDialogWithPages", Store, typeof(VIPPurchaseDialogWithPages));
		Resource("DialogPrefabs/PurchaseExecutor", Executor, typeof(Assets.Payments.PurchaseExecutor));
		Resource("DialogPrefabs/PurchaseExecutor_sweepstakes", Executor, typeof(Assets.Payments.PurchaseExecutor));
		// The classic machine UI carries the piggy bank (its button, icon and coin stack), as BaseMachineSpecificUI looks it up.
		foreach (string ui in new[] { "Default", "Classic" })
		{
			Resource("MachineUI/" + ui + "MachineSpecificUI", ClassicUI, typeof(ClassicMachineSpecificUI), typeof(PiggyBankLobbyLogic));
		}
		Resource("DialogPrefabs/VIPMemberDialog", go => go.GetComponent<VIPMemberDialog>().CloseButton = Button(go, "VIPCloseButton"), typeof(VIPMemberDialog));
		Resource("DialogPrefabs/SaleDialogB", Sale, typeof(SaleDialog));
		Resource("DialogPrefabs/PiggyBankCollectDialog", go =>
		{
			PiggyBankCollectDialog dialog = go.GetComponent<PiggyBankCollectDialog>();
			dialog.BuyButton = Button(go, "PiggyBuyButton");
			dialog.CloseButton = Button(go, "PiggyCloseButton");
		}, typeof(PiggyBankCollectDialog));
		Resource("DialogPrefabs/SpecialOfferDialog", Offer, typeof(SpecialOfferDialog));
		Resource("DialogPrefabs/SpecialDealDialog", Offer, typeof(SpecialDealDialog));
		SceneManager.sceneLoaded -= AddLobbyEconomy;
		SceneManager.sceneLoaded += AddLobbyEconomy;
		Resource("MachineUI/HourlyMachineSpecificUI", HourlyUI, typeof(HourlyMachineSpecificUI));
		Resource("DialogPrefabs/SpendEnergyDialog", SpendEnergy, typeof(SpendEnergyDialog));
	}

	// The buy page: its close button and one row per package of the page, each with its buy button ("Buy1".."Buy6").
	static void Store(GameObject go)
	{
		VIPPurchaseDialog dialog = go.GetComponent<VIPPurchaseDialog>();
		dialog.CloseButton = Button(go, "StoreCloseButton");
		dialog.PointsText = Text(go, "VIPPoints");
		dialog.LevelNameText = Text(go, "VIPLevel");
		dialog.PointsRemainingText = Text(go, "VIPPointsRemaining");
		Type row = dialog is VIPPurchaseDialogWithPages ? typeof(VIPPackageRowWithPages) : typeof(VIPPackageRow);
		dialog.PackageRows = new VIPPackageRow[StoreRows];
		for (int i = 0; i < StoreRows; i++)
		{
			VIPPackageRow r = (VIPPackageRow)Child(go, "Package" + (i + 1), row).GetComponent(row);
			r.CreditText = Text(r.gameObject, "Credits");
			r.ButtonDollarText = Text(r.gameObject, "Dollars");
			r.ButtonCentsText = Text(r.gameObject, "Cents");
			r.VIPPointText = Text(r.gameObject, "VIPPoints");
			r.BuyButton = Button(r.gameObject, "Buy" + (i + 1));
			dialog.PackageRows[i] = r;
		}
	}

	// The purchase executor: a message panel (waiting, success, failure) and a celebration panel, each with its close button.
	static void Executor(GameObject go)
	{
		Assets.Payments.PurchaseExecutor executor = go.GetComponent<Assets.Payments.PurchaseExecutor>();
		executor.MessageDialog = Part<PurchaseMessageDialog>(go, "PurchaseMessage");
		executor.MessageDialog.Title = Text(executor.MessageDialog.gameObject, "Title");
		executor.MessageDialog.Message = Text(executor.MessageDialog.gameObject, "Message");
		executor.MessageDialog.CloseButton = Button(executor.MessageDialog.gameObject, "MessageCloseButton");
		executor.CelebrationDialog = Part<PurchaseCelebrationDialog>(go, "PurchaseCelebration");
		executor.CelebrationDialog.CreditsText = Text(executor.CelebrationDialog.gameObject, "Credits");
		executor.CelebrationDialog.VIPPointsText = Text(executor.CelebrationDialog.gameObject, "VIPPoints");
		executor.CelebrationDialog.PriceText = Text(executor.CelebrationDialog.gameObject, "Price");
		executor.CelebrationDialog.CloseButton = Button(executor.CelebrationDialog.gameObject, "CelebrationCloseButton");
	}

	// The sale dialog: one column per package of the sale page, its buy button ("SaleBuy1".."SaleBuy3") labelled with the price.
	static void Sale(GameObject go)
	{
		SaleDialog dialog = go.GetComponent<SaleDialog>();
		dialog.CloseButton = Button(go, "SaleCloseButton");
		int n = SaleDialog.NumberOfSlots;
		dialog.PurchaseButtons = new tk2dUIItem[n];
		dialog.CreditAmount = new tk2dTextMesh[n];
		dialog.WasCost = new tk2dTextMesh[n];
		dialog.NowCost = new tk2dTextMesh[n];
		dialog.VIPPointText = new tk2dTextMesh[n];
		for (int i = 0; i < n; i++)
		{
			GameObject column = Child(go, "SalePackage" + (i + 1));
			dialog.PurchaseButtons[i] = Button(column, "SaleBuy" + (i + 1));
			dialog.PurchaseButtons[i].gameObject.AddComponent<GenericButton>();
			Text(dialog.PurchaseButtons[i].gameObject, "Price");
			dialog.CreditAmount[i] = Text(column, "Credits");
			dialog.WasCost[i] = Text(column, "WasCost");
			dialog.NowCost[i] = Text(column, "NowCost");
			dialog.VIPPointText[i] = Text(column, "VIPPoints");
		}
	}

	// A special offer or deal: its close and buy buttons (its texts are the fields' own children).
	static void Offer(GameObject go)
	{
		SpecialOfferDialog dialog = go.GetComponent<SpecialOfferDialog>();
		dialog.CloseButton = Button(go, "OfferCloseButton");
		dialog.PurchaseButton = Button(go, "OfferBuyButton");
	}

	// The purchase sweetener's screen that the UI instantiates after a purchase that granted a token: the wheel with its
	// spin button, the purchase and earned-credit texts, and the win panel with its close button.
	static void Sweetener(GameObject go)
	{
		WheelPurchaseSweetener wheel = go.GetComponent<WheelPurchaseSweetener>();
		SpinningWheel spinning = Part<SpinningWheel>(go, "Wheel");
		spinning.Direction = 1;
		wheel.Wheels = new List<SpinningWheel> { spinning };
		wheel.SpinButton = Button(go, "WheelSpinButton");
		wheel.WinDialog = Child(go, "WheelWin");
		wheel.WinText = Text(wheel.WinDialog, "WinText");
		wheel.CloseButton = Button(wheel.WinDialog, "WheelCloseButton");
		FillAll(go);
	}

	// The persisted UI gets the sweetener's screen; a lobby's credit view gets its purchase logic, and the lobby its sale and
	// scratcher logic.
	static void AddLobbyEconomy(UnityEngine.SceneManagement.Scene scene, LoadSceneMode mode)
	{
		if (scene.name == "PersistedElements")
		{
			UnityEngine.Object.FindObjectOfType<UILogic>().PurchaseSweetenerScreen = Prefab("PurchaseSweetenerScreen", Sweetener, typeof(WheelPurchaseSweetener));
		}
		if (!Lobbies.Contains(scene.name))
		{
			return;
		}
		CreditView credits = UnityEngine.Object.FindObjectOfType<CreditView>();
		UILogic ui = UnityEngine.Object.FindObjectOfType<UILogic>();
		if (credits == null || ui == null)
		{
			return;
		}
		// The credit view's purchase logic: the buy button, and the buy and deal buttons with the deal's timer while a special deal runs.
		PurchaseUILogic purchase = Part<PurchaseUILogic>(credits.gameObject, "Purchase");
		purchase.PurchaseButton = Button(credits.gameObject, "BuyButton");
		purchase.PurchaseButtonWithDeal = Button(credits.gameObject, "BuyWithDealButton");
		purchase.DealButton = Button(credits.gameObject, "DealButton");
		purchase.DealTimer = Part<CountdownTimer>(purchase.DealButton.gameObject, "DealTimer");
		purchase.DealTimer.Text = Text(purchase.DealTimer.gameObject, "DealTime");
		// The lobby's sale logic with its carousel button and timer.
		SaleLobbyLogic sale = Part<SaleLobbyLogic>(credits.transform.parent.gameObject, "Sale");
		sale.SaleButton = Button(sale.gameObject, "SaleButton");
		sale.SaleImage = Part<tk2dSprite>(sale.gameObject, "SaleImage");
		sale.SaleTimer = Text(sale.gameObject, "SaleTimer");
		// The lobby's scratcher button, shown while a scratcher event runs.
		Part<ScratcherLobbyLogic>(credits.transform.parent.gameObject, "Scratchers").ScratcherButton = Button(credits.transform.parent.gameObject, "ScratcherButton");
		VIPLobby(UnityEngine.Object.FindObjectOfType<LobbyOrthoLogic>());
	}

	// The VIP logic on a lobby of machine cards (LobbyCard looks it up there): the player's VIP card (tier and points) and,
	// outside the lounge itself, the button that enters the lounge.
	static void VIPLobby(LobbyOrthoLogic lobby)
	{
		if (lobby == null || lobby is LobbyMissionLogic)
		{
			return;
		}
		VIPLobbyLogic vip = lobby.gameObject.AddComponent<VIPLobbyLogic>();
		vip.VIPCardView = Part<VIPLobbyView>(lobby.gameObject, "VIPCardView");
		vip.VIPCardView.Card = Part<VIPCardBorder>(vip.VIPCardView.gameObject, "VIPCard");
		vip.VIPCardView.Card.TierText = Text(vip.VIPCardView.Card.gameObject, "VIPCardTier");
		vip.VIPCardView.PointsText = Text(vip.VIPCardView.gameObject, "VIPCardPoints");
		if (UserManager.Instance.User.CurrentLobby != -1)
		{
			vip.VIPLoungeButton = Button(lobby.gameObject, "VIPLoungeButton");
		}
	}

	// The hourly machine's UI: the bet and back buttons as the classic UI has them, the session timer, the button that unlocks
	// another session for energy, and the upgrade tokens.
	static void HourlyUI(GameObject go)
	{
		HourlyMachineSpecificUI ui = go.GetComponent<HourlyMachineSpecificUI>();
		ui.BetAddButton = MachineButton(go, "BetAddButton");
		ui.BetSubtractButton = MachineButton(go, "BetSubtractButton");
		ui.SpinButton = MachineButton(go, "SpinButton");
		ui.LobbyButton = MachineButton(go, "BackButton");
		ui.SessionTimer = Part<CountdownTimer>(go, "SessionTimer");
		ui.SessionTimer.Text = Text(ui.SessionTimer.gameObject, "SessionTime");
		ui.UnlockBonusSessionButton = Button(go, "UnlockBonusSessionButton");
		ui.UpgradeResource = Text(go, "UpgradeTokens");
		ui.CreditDisplay = Text(go, "CreditDisplay");
		Child(go, "XPAttach");
	}

	// The spend-energy dialog: its title and text, the spend (or buy) button with its label, and its close button.
	static void SpendEnergy(GameObject go)
	{
		SpendEnergyDialog dialog = go.GetComponent<SpendEnergyDialog>();
		dialog.Title = Text(go, "EnergyTitle");
		dialog.Body = Text(go, "EnergyText");
		dialog.BuyButton = Button(go, "EnergySpendButton");
		dialog.ButtonText = Text(dialog.BuyButton.gameObject, "Label");
		dialog.CloseButton = Button(go, "EnergyCloseButton");
	}
}
