/*
 * Offers two credit packages when the player runs out of credits, plus a button to open the full
 * store. Init fetches the packages for the out-of-credits page, orders them by credit amount and
 * fills in prices, sale markers and buy buttons. Buying opens a PurchaseExecutor dialog: success
 * hides this dialog and runs the purchase callback. The X button goes through ExitDialog, which
 * may queue a cross-promotion and a piggy bank dialog before closing. CloseDialog and ExitDialog
 * both raise OnClose after Close.
 */
using System;
using System.Collections.Generic;
using Assets.Payments;
using Engine;
using UnityEngine;

public class OutOfCreditsDialogV2 : DialogView
{
    /// <summary>
    /// Package prices are in hundredths of a dollar, so a Price of 499 is shown as "$4.99".
    /// </summary>
    private const float pricingUnitsPerDollar = 100f;

    public tk2dTextMesh Title;
    public tk2dTextMesh Description;

    public tk2dTextMesh Slot1Text;
    public tk2dTextMesh Slot2Text;

    public tk2dTextMesh CrossedOffText1;
    public GameObject SaleSprite1;

    public tk2dTextMesh CrossedOffText2;
    public GameObject SaleSprite2;

    public GameObject Starburst1;
    public tk2dTextMesh WasTest1;

    public GameObject Starburst2;
    public tk2dTextMesh WasTest2;

    public tk2dSprite Badge1;
    public tk2dSprite Badge2;

    public tk2dSprite Coins1;
    public tk2dSprite Coins2;

    public tk2dUIItem Slot1Button;
    public tk2dUIItem Slot2Button;
    public tk2dUIItem SeeMoreButton;

    public tk2dUIItem XButton;

    public Action OnClose;

    private Action OnPurchaseComplete;

    private void Start()
    {
        if (XButton != null)
        {
            XButton.OnClick += XButton_Click;
        }

        SeeMoreButton.OnClick += SeeMoreButton_Click;
    }

    public virtual void Init(Action onPurchaseComplete)
    {
        StatsManager.Instance.QuickEvent("oocDialogView");
        OnPurchaseComplete = onPurchaseComplete;

        // Indexes 0 and 1 are read directly, so at least two packages are expected.
        List<PurchasePackage> packages = PlatformConstants.PurchaseManager.GetPackagesForPage("OutOfCreditsPage", 2);
        PurchasePackage package1 = packages[0];
        double package1Credits = package1.GetGrantValue("Credits");
        PurchasePackage package2 = packages[1];
        double package2Credits = package2.GetGrantValue("Credits");

        // Ordering by credits puts the larger grant in slot 1. With equal amounts, the returned
        // order is kept.
        if (package2Credits > package1Credits)
        {
            // Swap, Package 2 should come first
            PurchasePackage tempPackage = package1;
            package1 = package2;
            package2 = tempPackage;

            package1Credits = package1.GetGrantValue("Credits");
            package2Credits = package2.GetGrantValue("Credits");
        }

        // The lambdas capture the locals after the swap, so each button buys the package it
        // displays.
        Slot1Button.OnClick += () =>
        {
            SlotButtonClicked(package1);
        };

        Slot2Button.OnClick += () =>
        {
            SlotButtonClicked(package2);
        };

        tk2dTextMesh priceText1 = Slot1Button.GetComponentInChildren<tk2dTextMesh>();
        // A different original price marks a sale: the original is shown as crossed-off text and
        // the sale sprite is turned on.
        if (package1.OriginalPrice != package1.Price)
        {
            CrossedOffText1.text = "$" + string.Format("{0:0.00}", package1.OriginalPrice/pricingUnitsPerDollar);
            SaleSprite1.gameObject.SetActive(true);
        }
        else
        {
            SaleSprite1.gameObject.SetActive(false);
        }
        priceText1.text = "$" + string.Format("{0:0.00}", package1.Price/pricingUnitsPerDollar);
        // N0 formats with group separators and no decimals; under an English culture, 25000
        // becomes "25,000".
        Slot1Text.text = string.Format("{0:N0}", package1Credits);
        Slot1Text.Commit();

        tk2dTextMesh priceText2 = Slot2Button.GetComponentInChildren<tk2dTextMesh>();
        if (package2.OriginalPrice != package2.Price)
        {
            CrossedOffText2.text = "$" + string.Format("{0:0.00}", package2.OriginalPrice/pricingUnitsPerDollar);
            SaleSprite2.gameObject.SetActive(true);
        }
        else
        {
            SaleSprite2.gameObject.SetActive(false);
        }
        priceText2.text = "$" + string.Format("{0:0.00}", package2.Price/pricingUnitsPerDollar);
        Slot2Text.text = string.Format("{0:N0}", package2Credits);
        Slot2Text.Commit();
    }

    private void XButton_Click()
    {
        ExitDialog();
    }

    private void SlotButtonClicked(PurchasePackage package)
    {
        UILogic ui = (UILogic)FindObjectOfType(typeof(UILogic));
        if (ui != null)
        {
            // Captured so the success callback can hide this dialog. Unity's null check skips the
            // hide if the object has been destroyed by then.
            GameObject capturedGO = gameObject;

            PurchaseExecutor dialog = ui.DialogManager.CreateDialog<PurchaseExecutor>(
                "PurchaseExecutor", "DialogPrefabs/");
            dialog.OnSuccess += () =>
            {
                if (capturedGO != null)
                {
                    capturedGO.SetActive(false);
                }
                if (OnPurchaseComplete != null)
                {
                    OnPurchaseComplete();
                }
            };
            // When the executor raises OnClose, this dialog closes and raises its own OnClose.
            dialog.OnClose += CloseDialog;

            dialog.Init(package, "ooCreditsDialogV2");
            ui.DialogManager.Queue(dialog);
        }
    }

    private void SeeMoreButton_Click()
    {
        UILogic ui = (UILogic)FindObjectOfType(typeof(UILogic));
        // The store opens on its main page with the same purchase callback, and then this dialog
        // closes.
        ui.ShowPurchaseDialog("ooCreditsDialogV2", "", OnPurchaseComplete, "MainPage");
        CloseDialog();
    }

    protected void CloseDialog()
    {
        Close();
        if (OnClose != null)
        {
            OnClose();
        }
    }

    protected void ExitDialog()
    {
        UILogic ui = (UILogic)FindObjectOfType(typeof(UILogic));

        // Cross Promotion
        if (UserManager.Instance.GetExperiment("XPromoOOCDialog") != 0)
        {
            CrossPromotion crossPromo = CrossPromotionManager.GetCrossPromotion();
            if (crossPromo != null && crossPromo.Placements.ContainsKey(CrossPromotion.Placement.OocDialog))
            {
                CrossPromoDialog crossPromoDialog = ui.DialogManager.CreateDialog<CrossPromoDialog>("XPromoDialog", "DialogPrefabs/");
                crossPromoDialog.Init(CrossPromotion.Placement.OocDialog);
                ui.DialogManager.Queue(crossPromoDialog, false);
            }
        }

        // Trigger Piggy Bank if active
        if (UserManager.Instance.GetExperiment("PiggyBank") == 1 && PiggyBankManager.Instance.GetCurrentPiggyBank() != null)
        {
            PiggyBankCollectDialog dialog = ui.DialogManager.CreateAndQueueDialog<PiggyBankCollectDialog>("PiggyBankCollectDialog", false, "DialogPrefabs/");
            dialog.Init();
        }

        // Close and OnClose run only after any extra dialogs are queued.
        Close();
        if (OnClose != null)
        {
            OnClose();
        }
    }
}
