/*
 * A dialog for the current cross-promotion at one placement. It logs a view, fills its sprite once
 * the promo image arrives, and on a click logs and opens the promo, then closes.
 */
using System.Collections.Generic;

public class CrossPromoDialog : DialogView
{
	public tk2dSprite PromoSprite;
	public tk2dUIItem PromoButton;

	private CrossPromotion promo;
	private CrossPromotion.Placement placement;

	public void Init(CrossPromotion.Placement promoPlacement)
	{
		promo = CrossPromotionManager.GetCrossPromotion();
		placement = promoPlacement;
		// With no promotion loaded, nothing is logged or shown and the button is never wired.
		if (promo == null)
		{
			return;
		}
		StatsManager.Instance.LogEvent("CrossPromoView", new Dictionary<string, object>
		{
			{ "promoID", promo.Id },
			{ "source", placement.ToString() }
		});
		CrossPromotionManager.GetCrossPromoImage(promo, placement, data =>
		{
			// The image may arrive after the dialog is destroyed, and Unity's null check on this
			// catches that.
			if (this != null && PromoSprite != null)
			{
				PromoSprite.SetSprite(data, "Image");
				PromoSprite.gameObject.SetActive(true);
			}
		});
		if (PromoButton != null)
		{
			PromoButton.OnClick += OnPromoClick;
		}
	}

	private void OnPromoClick()
	{
		CrossPromotionManager.TriggerCrossPromo(promo, placement);
		Close();
	}
}
