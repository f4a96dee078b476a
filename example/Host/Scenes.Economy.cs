// The economy's part of the start: the store (buy page) with its package rows, the purchase executor with its message and
// celebration panels, and the lobby's credit button that opens the store as its tk2d send-message would.
using System;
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
		SceneManager.sceneLoaded -= AddLobbyEconomy;
		SceneManager.sceneLoaded += AddLobbyEconomy;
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

	// A lobby's credit view gets its button: in the editor a tk2d item sending UIShowPurchaseDialog to the UI.
	static void AddLobbyEconomy(UnityEngine.SceneManagement.Scene scene, LoadSceneMode mode)
	{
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
		Button(credits.gameObject, "BuyButton").OnClick += ui.UIShowPurchaseDialog;
	}
}
