/*
 * A VIP purchase dialog with a button that collects the lobby's daily bonus when it can be
 * collected.
 */
using UnityEngine;

public class VIPDeluxePurchaseDialog : VIPPurchaseDialog
{
	public tk2dUIItem CollectBonusButton;

	public override void Populate(int tierIndex, VIPConfig config)
	{
		if (CollectBonusButton != null && !Populated)
		{
			CollectBonusButton.OnClick += CollectBonusButton_OnClick;
		}
		base.Populate(tierIndex, config);
	}

	public void CollectBonusButton_OnClick()
	{
		LobbyOrthoLogic lobby = Object.FindObjectOfType<LobbyOrthoLogic>();
		if (lobby != null && lobby.CanCollectDailyBonus())
		{
			lobby.CollectDailyBonus();
		}
		// Hidden after the click even if no bonus was collected.
		if (CollectBonusButton != null)
		{
			CollectBonusButton.gameObject.SetActive(false);
		}
	}
}
