/*
 * Shows the user's VIP status: card, tier name, points, the points still needed for the next tier,
 * and the credit bonus, with an optional intro. Init stores the start position and animation type
 * that Open uses later. The dialog grows from a fifth of its scale, and with CardSlot it also
 * slides in from the stored position.
 */
using System.Collections.Generic;
using Engine;
using Holoville.HOTween;
using UnityEngine;

public class VIPMemberDialog : DialogView
{
	public enum AnimationType
	{
		Default,
		CardSlot
	}

	public VIPCardBorder Card;
	public tk2dTextMesh TierText;
	public tk2dTextMesh PointsText;
	public tk2dTextMesh NextTierText;
	public tk2dTextMesh BonusText;
	public GameObject IntroRoot;
	public tk2dUIItem CloseButton;

	private Vector3 m_from;
	private AnimationType m_animation;

	public void Init(bool showIntro, Vector3 from, string source, AnimationType openAnimation)
	{
		m_from = from;
		m_animation = openAnimation;
		User user = UserManager.Instance.User;
		VIPConfig config = PlatformConstants.GetConfig<VIPConfig>();
		int tierIndex = user.CalculateVIPTier(config.Tiers);
		VIPTier tier = config.Tiers[tierIndex];
		double points = user.GetVIPPoints();
		if (Card != null)
		{
			Card.Init(user);
		}
		if (TierText != null)
		{
			TierText.text = tier.Name.ToUpper() + " VIP";
		}
		if (PointsText != null)
		{
			PointsText.text = string.Format("{0:n0}", points);
		}
		if (NextTierText != null)
		{
			// Blank at the top tier. For example, 1,200 points with the next tier at 2,000 gives
			// "Just 800 more points to" that tier.
			NextTierText.text = tierIndex + 1 < config.Tiers.Length
				? string.Format("Just {0:n0} more points to {1} VIP", config.Tiers[tierIndex + 1].PointRequirement - points, config.Tiers[tierIndex + 1].Name)
				: string.Empty;
		}
		if (BonusText != null)
		{
			// The p0 format multiplies by 100, so a bonus of 0.25 shows as 25%.
			BonusText.text = string.Format("{0:p0}", tier.CreditBonusPercent);
		}
		if (IntroRoot != null)
		{
			IntroRoot.SetActive(showIntro);
		}
		if (CloseButton != null)
		{
			CloseButton.OnClick += Close;
		}
		StatsManager.Instance.LogEvent("VIPOverviewView", new Dictionary<string, object> { { "source", source }, { "tier", tier.Name } });
	}

	public override void Open()
	{
		base.Open();
		// The resting position and scale are saved before they are changed, so the tweens end
		// where the dialog was placed.
		Vector3 position = transform.localPosition;
		Vector3 scale = transform.localScale;
		if (m_animation == AnimationType.CardSlot)
		{
			// m_from is used as a local position.
			transform.localPosition = m_from;
			HOTween.To(transform, 0.3f, new TweenParms().Prop("localPosition", position));
		}
		transform.localScale = scale * 0.2f;
		HOTween.To(transform, 0.3f, new TweenParms().Prop("localScale", scale));
	}
}
