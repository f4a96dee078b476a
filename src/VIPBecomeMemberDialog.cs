/*
 * Offers the first purchase package of the VIP page and shows its credits, VIP points and dollar
 * price. Buying opens a PurchaseExecutor dialog for that package, queues it, and closes this
 * dialog. OnPurchaseComplete fires when the executor reports success, which happens after this
 * dialog has closed.
 */
using System;
using System.Collections.Generic;
using Assets.Payments;
using UnityEngine;

public class VIPBecomeMemberDialog : DialogView
{
	public tk2dTextMesh CreditsText;
	public tk2dTextMesh VIPPointsText;
	public tk2dTextMesh PriceText;
	public tk2dUIItem BuyButton;
	public tk2dUIItem CloseButton;

	public event Action OnPurchaseComplete;

	protected PurchasePackage Package { get; private set; }

	public void Init()
	{
		List<PurchasePackage> packages = PlatformConstants.PurchaseManager.GetPackagesForPage("VIPPage");
		// A missing or empty package list leaves the texts unchanged and makes Buy do nothing.
		Package = packages != null && packages.Count > 0 ? packages[0] : null;
		if (Package != null)
		{
			if (CreditsText != null)
			{
				CreditsText.text = string.Format("{0:n0}", Package.GetGrantValue("Credits"));
			}
			if (VIPPointsText != null)
			{
				VIPPointsText.text = string.Format("+{0:n0} VIP", Package.GetGrantValue("VIPPoints"));
			}
			if (PriceText != null)
			{
				PriceText.text = string.Format("${0:0.00}", Package.PriceInDollars);
			}
		}
		if (BuyButton != null)
		{
			BuyButton.OnClick += BuyButton_OnClick;
		}
		if (CloseButton != null)
		{
			CloseButton.OnClick += Close;
		}
	}

	private void BuyButton_OnClick()
	{
		UILogic ui = UnityEngine.Object.FindObjectOfType<UILogic>();
		// With no UILogic in the scene or no package, the click is ignored and the dialog stays
		// open.
		if (ui == null || Package == null)
		{
			return;
		}
		PurchaseExecutor executor = ui.DialogManager.CreateDialog<PurchaseExecutor>("PurchaseExecutor", "DialogPrefabs/");
		executor.OnSuccess += () =>
		{
			if (OnPurchaseComplete != null)
			{
				OnPurchaseComplete();
			}
		};
		// The runtime type name is passed as the source, so subclasses report under their own
		// name.
		executor.Init(Package, GetType().Name, Package.Name, true);
		ui.DialogManager.Queue(executor, true);
		Close();
	}
}
