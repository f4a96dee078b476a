using UnityEngine;

// The VIP lounge's card on a lobby page (LobbyPage.VIPLobbyCard): shown while the VIP lobby is on, as the lounge button
// is; a click on it enters the lounge as the VIP carousel banner does.
public class VIPBannerLogic : VIPCarouselLogic
{
	void Start()
	{
		gameObject.SetActive(UserManager.Instance.GetExperiment("VIPLobby") == 1);
		GetComponent<tk2dUIItem>().OnClick += Click;
	}
}
