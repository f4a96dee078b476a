/*
 * Shows the card background sprite and the tier name followed by VIP for the user's VIP tier.
 * Users with no tier get the Bronze background.
 */
using Engine;
using UnityEngine;

public class VIPCardBorder : MonoBehaviour
{
	public tk2dSprite CardSprite;
	public tk2dTextMesh TierText;

	public void Init(User user)
	{
		VIPConfig config = PlatformConstants.GetConfig<VIPConfig>();
		// Without a VIP config or its tiers, nothing changes.
		if (config == null || config.Tiers == null)
		{
			return;
		}
		VIPTier tier = config.Tiers[user.CalculateVIPTier(config.Tiers)];
		if (CardSprite != null)
		{
			CardSprite.SetSprite((tier.Name == VIPUserEx.VIPLevelNone ? "Bronze" : tier.Name) + "CardBg");
		}
		if (TierText != null)
		{
			TierText.text = tier.Name.ToUpper() + " VIP";
		}
	}
}
