/*
 * Clicking opens the purchase dialog with a sales carousel source tag, if a UILogic exists.
 */
using UnityEngine;

public class SalesCarouselLogic : CarouselLogic
{
    public override void Click()
    {
        UILogic uiLogic = Object.FindObjectOfType<UILogic>();
        if (uiLogic == null)
            return;
        uiLogic.ShowPurchaseDialog("salescarousel", string.Empty, null, "MainPage");
    }
}
