/*
 * Shows the current piggy bank's offer and lets the player buy it. Init finds the purchase package
 * named after the bank, fills the credits, price and icon, and wires the buttons. Buying hands the
 * package to a queued PurchaseExecutor dialog and closes this one.
 */
using Assets.Payments;
using UnityEngine;

public class PiggyBankCollectDialog : DialogView
{
	public tk2dTextMesh AmountText;
	public tk2dTextMesh PriceText;
	public tk2dSprite PiggyIcon;
	public tk2dUIItem BuyButton;
	public tk2dUIItem CloseButton;

	private PurchasePackage m_package;

	public void Init()
	{
		// The bank's package built now: its module holds what the spins have put in the bank so far.
		PiggyBank bank = PiggyBankManager.Instance.GetCurrentPiggyBank();
		// With no bank there is no package, so the credits show 0, the price keeps its prefab text
		// and the buy button is hidden.
		m_package = bank != null ? PlatformConstants.PurchaseManager.GetPackageByName(bank.Name) : null;
		if (AmountText != null)
		{
			AmountText.text = string.Format("{0:n0}", m_package != null ? m_package.GetGrantValue("Credits") : 0);
		}
		if (PriceText != null && m_package != null)
		{
			PriceText.text = string.Format("${0:0.00}", m_package.PriceInDollars);
		}
		if (PiggyIcon != null && bank != null)
		{
			// The sprite name gains a _full suffix while the bank is full.
			PiggyIcon.SetSprite(PiggyBankManager.Instance.IsPiggyBankFull() ? bank.ImgName + "_full" : bank.ImgName);
		}
		if (BuyButton != null)
		{
			BuyButton.gameObject.SetActive(m_package != null);
			BuyButton.OnClick += BuyButton_OnClick;
		}
		if (CloseButton != null)
		{
			CloseButton.OnClick += Close;
		}
	}

	private void BuyButton_OnClick()
	{
		UILogic ui = Object.FindObjectOfType<UILogic>();
		if (ui == null || m_package == null)
		{
			return;
		}
		PurchaseExecutor executor = ui.DialogManager.CreateDialog<PurchaseExecutor>("PurchaseExecutor", "DialogPrefabs/");
		executor.OnSuccess += () =>
		{
			// The lobby is looked up when the purchase succeeds, not captured here, and the
			// refresh is skipped if no lobby exists at that point.
			PiggyBankLobbyLogic lobby = Object.FindObjectOfType<PiggyBankLobbyLogic>();
			if (lobby != null)
			{
				lobby.UpdateCurrentPiggyBank();
				lobby.UpdateCoinStack();
			}
		};
		executor.Init(m_package, "PiggyBank", m_package.Name, true);
		ui.DialogManager.Queue(executor, true);
		Close();
	}
}
