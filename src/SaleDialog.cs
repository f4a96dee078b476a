/*
 * Shows the active sale with up to three discounted packages. Start calls Setup, which reads
 * SaleManager.ActiveSale and fills in the discount, each slot's credits, its old and new price,
 * and its VIP points, plus an optional VIP stacking badge. Setup then scales the dialog in, logs a
 * view event and starts a coroutine that refreshes the timer every second and closes the dialog
 * when no sale is active. A purchase click queues a blocking PurchaseExecutor; on success this
 * dialog is hidden and the callback given to Initialize runs, and closing the executor closes this
 * dialog. Close raises OnClosed before the base close.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Payments;
using Engine;
using Holoville.HOTween;
using UnityEngine;

public class SaleDialog : DialogView
{
    public event Action OnClosed;

    public Transform scaleRoot;
    public tk2dTextMesh PercentageDiscount;
    public tk2dTextMesh BonusDiscountText;
    public tk2dTextMesh EndsInText;
    public tk2dTextMesh SaleTimer;
    public tk2dUIItem CloseButton;
    public tk2dSprite SaleText;

    public tk2dUIItem[] PurchaseButtons;
    public tk2dTextMesh[] CreditAmount;
    public tk2dTextMesh[] WasCost;
    public tk2dTextMesh[] NowCost;
    public tk2dTextMesh[] VIPPointText;

    public GameObject LeftBacking;
    public tk2dSprite LeftCoins;
    public GameObject RightBacking;
    public tk2dSprite RightCoins;

    // For VIP stacking
    public GameObject VIPStacking;
    public tk2dSprite VIPStackingIcon;
    public tk2dTextMesh VIPStackingAmount;

    Action OnPurchaseComplete;

    public const int NumberOfSlots = 3;

    void Start()
    {
        this.Setup();
    }

    void Setup()
    {
        Sale sale = SaleManager.Instance.ActiveSale;
        // PercentageDiscount is a fraction, so 0.25 shows as "25%".
        this.PercentageDiscount.text = $"{sale.PercentageDiscount *  100f}%";
        this.PercentageDiscount.Commit();

        this.CloseButton.OnClick += CloseButton_OnClick;

        VIPConfig vipConfig = PlatformConstants.GetConfig<VIPConfig>();
        if (vipConfig == null)
        {
            // Throws before any package or button is set up.
            throw new InvalidOperationException("Unable to show VIP Purchase dialog as no VIPConfig exists in PlatformConstants");
        }
        int vipTier = VIPUserEx.CalculateVIPTier(UserManager.Instance.User, vipConfig.Tiers);

        List<PurchasePackage> packages = PlatformConstants.PurchaseManager.GetPackagesForPage("SalePage", NumberOfSlots);
        // Sorts by ascending price, so slot 0 holds the cheapest package.
        packages.Sort((p1, p2) => { return p1.Price - p2.Price; });

        // The loop is bounded by PurchaseButtons.Length, so packages, CreditAmount and WasCost
        // need at least that many entries.
        for (int i = 0; i < this.PurchaseButtons.Length; i++)
        {
            // C# for loops share one variable across iterations, so each click handler captures
            // its own copy of the slot index.
            int capturedIndex = i;
            this.PurchaseButtons[i].OnClick += () =>
                {
                    this.OnPurchaseClick(packages[capturedIndex]);
                };

            PurchasePackage package = packages[i];
            this.CreditAmount[i].text = $"{package.GetGrantValue("Credits"):N0}";
            this.CreditAmount[i].Commit();

            // Prices are in cents: an OriginalPrice of 499 shows "WAS $4.99".
            this.WasCost[i].text = $"WAS ${package.OriginalPrice / 100f:0.00}";
            this.WasCost[i].Commit();

            // Set the purchase button title
            var button = this.PurchaseButtons[i].gameObject.GetComponent<GenericButton>();
            button.SetText($"${package.Price / 100f:0.00}");

            // VIPPointText may be shorter than the button array; slots past its end skip the
            // VIP-point handling.
            if (i >= this.VIPPointText.Length)
            {
                continue;
            }

            if (package.GetGrantValue("VIPPoints") > 0)
            {
                this.VIPPointText[i].gameObject.SetActive(true);
                this.VIPPointText[i].text = $"+{package.GetGrantValue("VIPPoints"):n0} VIP";
            }
            else
            {
                this.VIPPointText[i].gameObject.SetActive(false);
                // Shift item amount to match up with other elements
                this.CreditAmount[i].transform.localPosition = new Vector3(this.CreditAmount[i].transform.localPosition.x, this.CreditAmount[i].transform.localPosition.y - 1, this.CreditAmount[i].transform.localPosition.z);
                this.CreditAmount[i].transform.localScale = new Vector3(1, 1.5f, 1);
            }
        }

        this.StartCoroutine(this.SaleCheckCoroutine());

        if (this.SaleText != null)
        {
            this.SaleText.SetSprite(sale.TitleGraphicOverride);
        }

        // Handle stacking
        if (UserManager.Instance.GetExperiment("AddsToVIP") > 0 && vipTier > 0)
        {
            if (this.VIPStacking != null)
            {
                this.VIPStacking.SetActive(true);

                // Tiers is indexed directly by the computed tier number.
                VIPTier tierData = vipConfig.Tiers[vipTier];

                if (this.VIPStackingIcon != null)
                {
                    this.VIPStackingIcon.SetSprite(tierData.Name);
                }
                if (this.VIPStackingAmount != null)
                {
                    // CreditBonusPercent is a fraction, shown multiplied by 100.
                    this.VIPStackingAmount.text = (tierData.CreditBonusPercent * 100f) + "% CREDITS";
                }
            }
        }
        else
        {
            if (this.VIPStacking != null)
            {
                this.VIPStacking.SetActive(false);
            }
        }

        // The original scale is stored and the scale is set to zero, so the tween grows the dialog
        // back to its size.
        Vector3 origScale = this.scaleRoot.localScale;
        this.scaleRoot.localScale = Vector3.zero;
        HOTween.To(this.scaleRoot, 0.5f, new TweenParms().Prop("localScale", origScale));

        StatsManager.Instance.LogEvent("saleDialogView", new Dictionary<string, object>
            {
                { "sale", sale.Key }
            });
    }

    public void Initialize(Action onPurchaseComplete)
    {
        this.OnPurchaseComplete = onPurchaseComplete;
    }

    /// <summary>
    /// Unity stops this loop when the dialog's GameObject is deactivated or destroyed.
    /// </summary>
    private IEnumerator SaleCheckCoroutine()
    {
        while (true)
        {
            if (SaleManager.Instance.ActiveSale != null)
            {
                string remainingTime = SaleManager.Instance.FormatRemainingTime(SaleManager.Instance.ActiveSale);
                // An empty remaining time hides both the timer and the "ends in" label.
                this.SaleTimer.gameObject.SetActive(!string.IsNullOrEmpty(remainingTime));
                if (this.EndsInText != null)
                {
                    this.EndsInText.gameObject.SetActive(!string.IsNullOrEmpty(remainingTime));
                }
                // The text is rewritten and committed only when it changes.
                if (this.SaleTimer.gameObject.activeSelf && remainingTime != this.SaleTimer.text)
                {
                    this.SaleTimer.text = remainingTime;
                    this.SaleTimer.Commit();
                }
            }
            else
            {
                this.Close();
            }

            yield return new WaitForSeconds(1f);
        }
    }

    public void OnPurchaseClick(PurchasePackage package)
    {
        // Empty when no sale is active at click time.
        string saleKey = SaleManager.Instance.ActiveSale != null ? SaleManager.Instance.ActiveSale.Key : string.Empty;
        var ui = (UILogic)FindObjectOfType(typeof(UILogic));
        if (ui != null)
        {
            var purchase = ui.DialogManager.CreateDialog<PurchaseExecutor>("PurchaseExecutor", "DialogPrefabs/");
            var capturedGO = this.gameObject;
            purchase.OnSuccess += () =>
                {
                // Unity's null check here skips the hide if this dialog has already been
                // destroyed.
                if (capturedGO != null)
                {
                    capturedGO.SetActive(false);
                }
                if (this.OnPurchaseComplete != null)
                {
                    this.OnPurchaseComplete();
                }
                };
            // Closing the executor closes this dialog as well, which raises OnClosed.
            purchase.OnClose += this.Close;
            purchase.Init(package, "saleDialog", saleKey, true);
            ui.DialogManager.Queue(purchase, blocking: true);
        }
    }

    public override void Close()
    {
        if (this.OnClosed != null)
        {
            this.OnClosed();
        }

        base.Close();
    }

    private void CloseButton_OnClick()
    {
        // The sale is read again after Close, and "n/a" is logged if it has ended.
        this.Close();

        Sale sale = SaleManager.Instance.ActiveSale;
        StatsManager.Instance.LogEvent("saleDialogCancel", new Dictionary<string, object>
            {
                { "sale", sale != null ? sale.Key : "n/a" }
            });
    }
}
