/*
 * The lobby's VIP area, showing the user's VIP card and point total. The card button is hidden
 * when a lounge button exists. Showing the member card opens the VIP member dialog from this
 * object's position.
 */
using UnityEngine;

public class VIPLobbyView : MonoBehaviour
{
	public tk2dUIItem VIPCardButton;
	public VIPCardBorder Card;
	public tk2dTextMesh PointsText;

	public void Initialize(bool hasLoungeButton)
	{
		if (VIPCardButton != null)
		{
			VIPCardButton.gameObject.SetActive(!hasLoungeButton);
		}
		UpdateVIPCard(UserManager.Instance.User.CalculateVIPTier());
	}

	public void UpdateVIPCard(int tier)
	{
		if (Card != null)
		{
			Card.Init(UserManager.Instance.User);
		}
		if (PointsText != null)
		{
			PointsText.text = string.Format("{0:n0}", UserManager.Instance.User.GetVIPPoints());
		}
	}

	public void ShowVIPMemberCard()
	{
		UILogic ui = Object.FindObjectOfType<UILogic>();
		if (ui != null)
		{
			ui.ShowVIPMemberDialog(false, transform.position, "lobby");
		}
	}
}
