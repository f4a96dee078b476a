/*
 * A VIP card that always shows the current user's tier.
 */
using UnityEngine;

public class VIPCardMini : VIPCardBorder
{
	public void Init()
	{
		Init(UserManager.Instance.User);
	}
}
