/// <summary>
/// A carousel card that loads the current cross-promotion's image on start and triggers that
/// promotion when clicked.
/// </summary>
public class CarouselCrossPromoLogic : CarouselLogic
{
	public tk2dSprite PromoSprite;

	void Start()
	{
		CrossPromotionManager.GetCrossPromoImage(CrossPromotionManager.GetCrossPromotion(), CrossPromotion.Placement.LobbyCard, data =>
		{
			// The image arrives in a callback, so this skips the update if the card was destroyed
			// meanwhile.
			if (this != null && PromoSprite != null)
			{
				PromoSprite.SetSprite(data, "Image");
			}
		});
	}

	public override void Click()
	{
		CrossPromotionManager.TriggerCrossPromo(CrossPromotionManager.GetCrossPromotion(), CrossPromotion.Placement.LobbyCard);
	}
}
