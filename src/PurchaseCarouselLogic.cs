/*
 * Clicking this slot creates a PurchaseExecutor dialog for the assigned package, tagged with a
 * carousel source, and queues it; nothing happens without a UILogic in the scene.
 */
using Assets.Payments;
using UnityEngine;

public class PurchaseCarouselLogic : CarouselLogic
{
    public PurchasePackage PurchasePackage;

    private void Start()
    {
    }

    public override void Click()
    {
        UILogic uiLogic = Object.FindObjectOfType<UILogic>();
        if (uiLogic == null)
            return;
        PurchaseExecutor purchaseExecutor = uiLogic.DialogManager.CreateDialog<PurchaseExecutor>("PurchaseExecutor", "DialogPrefabs/");
        purchaseExecutor.Init(this.PurchasePackage, "carousel", string.Empty, true);
        uiLogic.DialogManager.Queue(purchaseExecutor, true);
    }
}
