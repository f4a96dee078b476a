/*
 * Shows the VIP buy page and handles its purchases. Initialize stores the page, suffix and
 * completion callback, requires a VIPConfig, logs a page view, works out the user's tier and calls
 * Populate. Populate fills the package rows, chooses the sale header or VIP card layout, and
 * writes the points text. A buy click queues a PurchaseExecutor dialog whose success and close
 * events come back to PurchaseSuccess and OnCloseInternal. Open suspends the jackpot reset logic
 * and OnCloseInternal restarts it, so every exit path must go through OnCloseInternal. Update
 * repopulates once a sale ends and keeps the sale timer text current.
 */
using System;
using System.Collections.Generic;
using Assets.Payments;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;
using Holoville.HOTween.Plugins.Core;
using UnityEngine;

public class VIPPurchaseDialog : DialogView
{
    public tk2dTextMesh LevelNameText;

    public tk2dTextMesh PointsText;

    public tk2dUIItem CloseButton;

    public GameObject PurchaseDialog;

    public tk2dTextMesh PointsRemainingText;

    public VIPPackageRow[] PackageRows;

    public tk2dSlicedSprite CardSprite;

    public GameObject VIPCardMini;

    protected GameObject VIPCardMiniInstance;

    public tk2dTextMesh BonusPercentText;

    public tk2dTextMesh BonusTitle;

    public tk2dTextMesh BonusDescriptionText;

    public tk2dTextMesh BonusDescriptionTitle;

    public tk2dTextMesh BonusBecomeVIPText;

    public tk2dTextMesh SaleTimeTitleText;

    public tk2dTextMesh SaleTimeLeftText;

    public tk2dTextMesh SalePercentageDiscount;

    public GameObject SaleContainer;

    public GameObject CardContainer;

    public GameObject Header;

    public GameObject SaleHeader;

    public tk2dTextMesh SaleHeaderPercentageDiscount;

    public tk2dUIItem VIPButton;

    public GameObject VIPStacking;

    public tk2dSprite VIPStackingIcon;

    public tk2dTextMesh VIPStackingAmount;

    /// <summary>
    /// Scale and local position applied to SaleContainer in the sale layouts, set in the inspector.
    /// </summary>
    public float VIPStackingSaleIconScale;

    public float VIPStackingSaleIconX;

    public float VIPStackingSaleIconY;

    public tk2dTextMesh SweepstakesNumber;

    /// <summary>
    /// Backing value for TextAlpha, which the bonus tween moves from 0 to 1.
    /// </summary>
    protected float textAlpha;

    protected string Suffix = string.Empty;

    /// <summary>
    /// Set at the end of Populate so that later calls, such as the one from Update, do not
    /// subscribe OnBuyClick to the rows a second time.
    /// </summary>
    protected bool Populated { get; set; }

    protected VIPConfig Config { get; set; }

    protected string Page { get; set; }

    protected event Action OnPurchaseComplete;

    public event Action OnCloseEvent;

    /// <summary>
    /// Throws if PlatformConstants has no VIPConfig. The click handlers on VIPButton and
    /// CloseButton are added on every call, so it is meant to run once per dialog.
    /// </summary>
    public virtual void Initialize(Action onPurchaseComplete, string source, string suffix = "", string page = "MainPage")
    {
        Page = page;
        Suffix = suffix;
        OnPurchaseComplete = onPurchaseComplete;
        VIPConfig config = PlatformConstants.GetConfig<VIPConfig>();
        if (config == null)
        {
            throw new InvalidOperationException("Unable to show VIP Purchase dialog as no VIPConfig exists in PlatformConstants");
        }
        InitStats(source);
        if (VIPButton != null)
        {
            VIPButton.OnClick += delegate
            {
                Close();
                StatsManager.Instance.LogEvent("buyPageInfoClick", new Dictionary<string, object> { 
                {
                    "source",
                    "VIP"
                } }, false, 0L, false, 0d);
            };
        }
        // The computed tier may fall outside the configured array; Populate clamps it.
        int tierIndex = VIPUserEx.CalculateVIPTier(UserManager.Instance.User, config.Tiers);
        Populate(tierIndex, config);
        CloseButton.OnClick += OnClose;
    }

    public virtual void InitStats(string source)
    {
        StatsManager.Instance.LogEvent("buyPageView", new Dictionary<string, object>
        {
            {
                "source",
                source
            },
            {
                "playerLevel",
                UserManager.Instance.User.Level.LevelNum.ToString()
            },
            {
                "page",
                Page
            }
        }, false, 0L, true, 0d);
    }

    public override void Open()
    {
        base.Open();
        PersistedLogicManager.Instance.SuspendJackpotResetLogic();
        AnimateIn();
    }

    /// <summary>
    /// Close button path: logs the cancel, then, only when the purchase manager has no last
    /// cancelled package, fires the buy-page-abandoned trigger and opens any special offer it
    /// yields before closing.
    /// </summary>
    public void OnClose()
    {
        StatsManager.Instance.LogEvent("buyPageCancel", new Dictionary<string, object>
        {
            {
                "playerLevel",
                UserManager.Instance.User.Level.LevelNum.ToString()
            },
            {
                "page",
                Page
            }
        }, false, 0L, true, 0d);
        if (PlatformConstants.PurchaseManager.LastCancelledPackage == null)
        {
            TriggerParams triggerParams = new TriggerParams();
            IncentiveManager.Instance.ScheduleTriggeredNotifications<BuyPageAbandonedTrigger, TriggerParams>(triggerParams);
            SpecialOffer activeOffer = SpecialOfferManager.Instance.GetActiveOffer<BuyPageAbandonedTrigger, TriggerParams>(triggerParams);
            if (activeOffer != null)
            {
                // The offer dialog is loaded by a coroutine on UnityRunner rather than on this
                // dialog, which is about to close.
                UnityRunner.Instance.StartCoroutine(SpecialOfferDialog.LoadSpecialOfferDialog(activeOffer));
            }
        }
        OnCloseInternal();
    }

    public void OnError()
    {
        OnCloseInternal();
    }

    /// <summary>
    /// Shared exit for cancel, error and the purchase executor's close. It restarts the jackpot
    /// reset logic that Open suspended, then notifies listeners before closing.
    /// </summary>
    protected void OnCloseInternal()
    {
        PersistedLogicManager.Instance.StartJackpotResetLogic();
        if (this.OnCloseEvent != null)
        {
            this.OnCloseEvent();
        }
        Close();
    }

    /// <summary>
    /// Does nothing if the config or its tiers are missing. Out-of-range tiers are clamped, e.g.
    /// index 7 with 5 tiers becomes 4 and -1 becomes 0.
    /// </summary>
    public virtual void Populate(int tierIndex, VIPConfig config)
    {
        if (config == null || config.Tiers == null)
        {
            return;
        }
        Config = config;
        if (tierIndex < 0)
        {
            tierIndex = 0;
        }
        else if (tierIndex >= config.Tiers.Length)
        {
            tierIndex = config.Tiers.Length - 1;
        }
        // Packages always come from "MainPage", whatever the Page property holds. The comparison
        // p2.Price - p1.Price sorts by descending price, so 999 comes before 499 and the last
        // entry is the cheapest.
        List<PurchasePackage> packagesForPage = PlatformConstants.PurchaseManager.GetPackagesForPage("MainPage", 6);
        packagesForPage.Sort((PurchasePackage p1, PurchasePackage p2) => p2.Price - p1.Price);
        VIPTier tier = config.Tiers[tierIndex];
        // A sale layout needs both an active sale and at least one package carrying the Sale
        // modifier.
        bool saleActive = SaleManager.Instance.ActiveSale != null && packagesForPage.Exists((PurchasePackage package) => package.Modifier == PurchasePackage.PackageModifier.Sale);
        if (SweepstakesNumber != null && SweepstakesMananger.Instance.GetActiveSweepstakesOrNull() != null)
        {
            SweepstakesNumber.text = SweepstakesMananger.Instance.GetActiveSweepstakesCount().ToString();
        }
        if (SaleContainer != null)
        {
            SaleContainer.SetActive(saleActive);
        }
        // Each row shows the package at the same index, so the counts must match exactly or the
        // dialog refuses to populate.
        if (PackageRows.Length != packagesForPage.Count)
        {
            throw new InvalidOperationException(string.Concat("VIPConfig tier ", tierIndex, " has ", packagesForPage.Count, " packages defined but the UI supports ", PackageRows.Length));
        }
        PurchasePackage cheapestPackage = packagesForPage[packagesForPage.Count - 1];
        float cheapestBaseCredits = (float)cheapestPackage.GetGrantValue("Base_Credits");
        // Reference rate passed to every row, e.g. 100 base credits for 99 cents gives about 101
        // credits per dollar.
        float smallestCreditsPerDollar = cheapestBaseCredits / ((float)cheapestPackage.Price / 100f);
        for (int i = 0; i < PackageRows.Length; i++)
        {
            PurchasePackage package = packagesForPage[i];
            VIPPackageRow row = PackageRows[i];
            row.Populate(package, config, smallestCreditsPerDollar, saleActive);
            // Rows keep their handlers across repopulation, so subscribing only on the first pass
            // avoids a purchase firing several times per click.
            if (!Populated)
            {
                row.OnBuyClick += OnBuyClick;
            }
        }
        // The normal header is restored first, so a repopulate after a sale ends switches the
        // header back.
        if (SaleHeader != null && Header != null)
        {
            Header.SetActive(true);
            SaleHeader.SetActive(false);
        }
        if (saleActive)
        {
            // With a dedicated sale header, the discount shows there and the separate sale
            // container is hidden. Without one, the container layout shows the discount and the
            // remaining time instead.
            if (SaleHeader != null && Header != null)
            {
                Header.SetActive(false);
                SaleHeader.SetActive(true);
                // PercentageDiscount is a fraction, e.g. 0.3 shows as "30%".
                SaleHeaderPercentageDiscount.text = $"{SaleManager.Instance.ActiveSale.PercentageDiscount * 100f}%";
                SaleContainer.SetActive(false);
            }
            else
            {
                if (SalePercentageDiscount != null)
                {
                    SalePercentageDiscount.text = $"{SaleManager.Instance.ActiveSale.PercentageDiscount * 100f}%";
                }
                string remainingTime = SaleManager.Instance.FormatRemainingTime(SaleManager.Instance.ActiveSale);
                if (SaleTimeTitleText != null)
                {
                    // The timer title and value are hidden together when the formatted remaining
                    // time is empty.
                    SaleTimeLeftText.gameObject.SetActive(!string.IsNullOrEmpty(remainingTime));
                    SaleTimeTitleText.gameObject.SetActive(!string.IsNullOrEmpty(remainingTime));
                    if (SaleTimeLeftText.gameObject.activeSelf)
                    {
                        SaleTimeLeftText.text = remainingTime;
                    }
                }
                if (SaleContainer != null)
                {
                    SaleContainer.transform.localScale = new UnityEngine.Vector3(VIPStackingSaleIconScale, VIPStackingSaleIconScale, 1f);
                    SaleContainer.transform.localPosition = new UnityEngine.Vector3(VIPStackingSaleIconX, VIPStackingSaleIconY, SaleContainer.transform.localPosition.z);
                }
            }
            // The card is hidden during a sale; under the "AddsToVIP" experiment, InitVIPCardIcon
            // below shows it again.
            if (CardContainer != null)
            {
                CardContainer.gameObject.SetActive(false);
            }
            if (UserManager.Instance.GetExperiment("AddsToVIP") > 0)
            {
                InitVIPCardIcon(tier);
                if (SaleContainer != null)
                {
                    SaleContainer.transform.localScale = new UnityEngine.Vector3(VIPStackingSaleIconScale, VIPStackingSaleIconScale, 1f);
                    SaleContainer.transform.localPosition = new UnityEngine.Vector3(VIPStackingSaleIconX, VIPStackingSaleIconY, SaleContainer.transform.localPosition.z);
                }
            }
            // The stacking badge, showing the tier's extra credits on top of the sale, appears
            // only under the experiment and for tiers above the first.
            if (UserManager.Instance.GetExperiment("AddsToVIP") > 0 && tierIndex > 0)
            {
                if (VIPStacking != null)
                {
                    VIPStacking.SetActive(true);
                    if (VIPStackingIcon != null)
                    {
                        VIPStackingIcon.SetSprite(tier.Name);
                    }
                    if (VIPStackingAmount != null)
                    {
                        // CreditBonusPercent is a fraction, e.g. 0.25 gives "25% CREDITS".
                        VIPStackingAmount.text = tier.CreditBonusPercent * 100f + "% CREDITS";
                    }
                }
            }
            else if (VIPStacking != null)
            {
                VIPStacking.SetActive(false);
            }
        }
        else
        {
            if (VIPStacking != null)
            {
                VIPStacking.SetActive(false);
            }
            InitVIPCardIcon(tier);
        }
        if (LevelNameText != null)
        {
            LevelNameText.text = tier.Name.ToUpper() + " VIP";
        }
        double vipPoints = VIPUserEx.GetVIPPoints(UserManager.Instance.User);
        if (PointsText != null)
        {
            PointsText.text = $"{vipPoints:n0}";
        }
        // Remains 0 on the top tier, which hides the remaining-points text. Example: the next tier
        // needs 5000 and the user has 3200.7 points; these are truncated to 3200, leaving 1800.
        double pointsToNextTier = 0.0;
        if (tierIndex + 1 < config.Tiers.Length)
        {
            pointsToNextTier = config.Tiers[tierIndex + 1].PointRequirement - (int)vipPoints;
        }
        if (PointsRemainingText != null)
        {
            if (pointsToNextTier == 0.0)
            {
                PointsRemainingText.gameObject.SetActive(false);
            }
            else
            {
                VIPTier nextTier = config.Tiers[tierIndex + 1];
                PointsRemainingText.text = $"Just {pointsToNextTier:n0} more points to {nextTier.Name} VIP";
            }
        }
        Populated = true;
    }

    /// <summary>
    /// Shows the card area for a tier, makes it open the member dialog when clicked, and sets the
    /// bonus texts. It uses either a card background sprite or a mini card prefab placed at a fixed
    /// offset and tilt.
    /// </summary>
    protected void InitVIPCardIcon(VIPTier tierConfig)
    {
        if (CardContainer != null)
        {
            CardContainer.gameObject.SetActive(true);
            tk2dUIItem cardButton = CardContainer.GetComponent<tk2dUIItem>();
            if (cardButton != null)
            {
                cardButton.OnClick += ShowVIPMemberDialog;
            }
            // Users without a VIP level get the "become VIP" prompt in place of the bonus texts,
            // on the bronze background.
            if (tierConfig.Name == VIPUserEx.VIPLevelNone)
            {
                if (BonusPercentText != null && BonusPercentText.gameObject != null)
                {
                    BonusPercentText.gameObject.SetActive(false);
                }
                if (BonusTitle != null && BonusTitle.gameObject != null)
                {
                    BonusTitle.gameObject.SetActive(false);
                }
                if (BonusDescriptionText != null && BonusDescriptionText.gameObject != null)
                {
                    BonusDescriptionText.gameObject.SetActive(false);
                }
                if (BonusDescriptionTitle != null && BonusDescriptionTitle.gameObject != null)
                {
                    BonusDescriptionTitle.gameObject.SetActive(false);
                }
                if (BonusBecomeVIPText != null && BonusBecomeVIPText.gameObject != null)
                {
                    BonusBecomeVIPText.gameObject.SetActive(true);
                }
                if (CardSprite != null)
                {
                    CardSprite.SetSprite("BronzeCardBg");
                }
                else if (VIPCardMini != null)
                {
                    VIPCardMiniInstance = Util.InstantiateOnParent(VIPCardMini, CardContainer.transform);
                    VIPCardMini cardMini = VIPCardMiniInstance.GetComponent<VIPCardMini>();
                    cardMini.Init();
                    VIPCardMiniInstance.transform.localPosition = new UnityEngine.Vector3(-3.15f, -0.86f, 0f);
                    VIPCardMiniInstance.transform.localRotation = UnityEngine.Quaternion.Euler(0f, 0f, 10f);
                }
            }
            else
            {
                if (BonusPercentText != null && BonusPercentText.gameObject != null)
                {
                    BonusPercentText.gameObject.SetActive(true);
                }
                if (BonusTitle != null && BonusTitle.gameObject != null)
                {
                    BonusTitle.gameObject.SetActive(true);
                }
                if (BonusDescriptionText != null && BonusDescriptionText.gameObject != null)
                {
                    BonusDescriptionText.gameObject.SetActive(true);
                }
                if (BonusDescriptionTitle != null && BonusDescriptionTitle.gameObject != null)
                {
                    BonusDescriptionTitle.gameObject.SetActive(true);
                }
                if (BonusBecomeVIPText != null && BonusBecomeVIPText.gameObject != null)
                {
                    BonusBecomeVIPText.gameObject.SetActive(false);
                }
                if (CardSprite != null)
                {
                    // The background sprite name is built from the tier name, e.g. a tier "Gold"
                    // needs a sprite "GoldCardBg".
                    CardSprite.SetSprite(tierConfig.Name + "CardBg");
                }
                else if (VIPCardMini != null)
                {
                    VIPCardMiniInstance = Util.InstantiateOnParent(VIPCardMini, CardContainer.transform);
                    VIPCardMini cardMini = VIPCardMiniInstance.GetComponent<VIPCardMini>();
                    cardMini.Init();
                    VIPCardMiniInstance.transform.localPosition = new UnityEngine.Vector3(-3.15f, -0.86f, 0f);
                    VIPCardMiniInstance.transform.localRotation = UnityEngine.Quaternion.Euler(0f, 0f, 10f);
                }
                BonusDescriptionText.text = tierConfig.Name.ToUpper() + "\nVIP";
                // A tier with no credit bonus leaves out the percent and title and skips the
                // animation.
                if (tierConfig.CreditBonusPercent == 0f)
                {
                    BonusPercentText.gameObject.SetActive(false);
                    BonusTitle.gameObject.SetActive(false);
                    return;
                }
                // The p0 format turns 0.25 into a whole-number percentage of 25.
                BonusPercentText.text = $"{tierConfig.CreditBonusPercent:p0}";
                // Percent and title start fully transparent so the sequence below can fade them
                // in.
                UnityEngine.Color color = BonusPercentText.color;
                color.a = 0f;
                BonusPercentText.color = color;
                color = BonusTitle.color;
                color.a = 0f;
                BonusTitle.color = color;
                // Waits two seconds, fades TextAlpha to 1 over one second, then pulses the card
                // scale up to 0.6 and back to 0.5.
                Sequence sequence = new Sequence();
                sequence.AppendInterval(2f);
                // The tween finds TextAlpha by its string name, so renaming that property stops
                // the fade.
                sequence.Append(HOTween.To(this, 1f, new TweenParms().Prop("TextAlpha", new PlugFloat(1f))));
                sequence.Append(HOTween.To(CardContainer.transform, 0.4f, new TweenParms().Prop("localScale", new PlugVector3(new UnityEngine.Vector3(0.6f, 0.6f, 0.6f)))));
                sequence.Append(HOTween.To(CardContainer.transform, 0.4f, new TweenParms().Prop("localScale", new PlugVector3(new UnityEngine.Vector3(0.5f, 0.5f, 0.5f)))));
                sequence.Play();
            }
        }
    }

    /// <summary>
    /// Opens the member dialog, through the slot machine UI when the "VIP_UIv2" experiment is 1 and
    /// that UI exists. It then queues a fresh buy page with source "afterVIPDialog" and closes this
    /// one. Nothing happens if no UILogic is found.
    /// </summary>
    protected void ShowVIPMemberDialog()
    {
        UILogic uiLogic = (UILogic)UnityEngine.Object.FindObjectOfType(typeof(UILogic));
        if (uiLogic != null)
        {
            VIPMemberDialog memberDialog;
            if (UserManager.Instance.GetExperiment("VIP_UIv2") == 1 && uiLogic.CurrentSlotMachineUI != null)
            {
                memberDialog = uiLogic.CurrentSlotMachineUI.UIShowVIPMemberDialog("VIPLevelUp", false);
            }
            else
            {
                memberDialog = uiLogic.ShowVIPMemberDialog(false, new UnityEngine.Vector3(-340f, 220f, 0f), "VIPLevelUp", VIPMemberDialog.AnimationType.Default, null, false);
            }
            uiLogic.ShowPurchaseDialog("afterVIPDialog", string.Empty, null, "MainPage");
            Close();
        }
    }

    /// <summary>
    /// Cross-fades two text pairs: the bonus percent and title take the value as alpha, and the
    /// description text and title take its complement, e.g. 0.3 gives 0.3 and 0.7.
    /// </summary>
    public float TextAlpha
    {
        get
        {
            return textAlpha;
        }
        set
        {
            textAlpha = value;
            UnityEngine.Color color = BonusPercentText.color;
            color.a = textAlpha;
            BonusPercentText.color = color;
            color = BonusTitle.color;
            color.a = textAlpha;
            BonusTitle.color = color;
            color = BonusDescriptionText.color;
            color.a = 1f - textAlpha;
            BonusDescriptionText.color = color;
            color = BonusDescriptionTitle.color;
            color.a = 1f - textAlpha;
            BonusDescriptionTitle.color = color;
        }
    }

    /// <summary>
    /// Shrinks the dialog to a fifth of its current scale, then tweens it back to the original over
    /// 0.3 seconds; e.g. scale 1 starts at 0.2.
    /// </summary>
    public void AnimateIn()
    {
        UnityEngine.Vector3 targetScale = base.transform.localScale;
        UnityEngine.Vector3 startScale = base.transform.localScale;
        startScale.Scale(new UnityEngine.Vector3(0.2f, 0.2f, 0.2f));
        base.transform.localScale = startScale;
        HOTween.To(base.gameObject.transform, 0.3f, new TweenParms().Prop("localScale", targetScale));
    }

    /// <summary>
    /// Does nothing if no UILogic is in the scene. An active sweepstakes selects a different
    /// executor prefab, and the purchase source is "VIPDialog" plus any suffix.
    /// </summary>
    protected virtual void OnBuyClick(PurchasePackage package)
    {
        UnityEngine.Debug.Log("Purchasing package " + package.Name + " from ID:" + package.PlatformId);
        UILogic uiLogic = (UILogic)UnityEngine.Object.FindObjectOfType(typeof(UILogic));
        if (!(uiLogic == null))
        {
            PurchaseExecutor purchaseExecutor;
            if (SweepstakesMananger.Instance.GetActiveSweepstakesOrNull() != null)
            {
                purchaseExecutor = uiLogic.DialogManager.CreateDialog<PurchaseExecutor>("PurchaseExecutor_sweepstakes", "DialogPrefabs/");
            }
            else
            {
                purchaseExecutor = uiLogic.DialogManager.CreateDialog<PurchaseExecutor>("PurchaseExecutor", "DialogPrefabs/");
            }
            // Handlers are attached before Init and Queue so the executor's close and success
            // reach this dialog.
            purchaseExecutor.OnClose += OnCloseInternal;
            purchaseExecutor.OnSuccess += PurchaseSuccess;
            purchaseExecutor.Init(package, "VIPDialog" + (Suffix ?? string.Empty), string.Empty, true);
            uiLogic.DialogManager.Queue(purchaseExecutor, true);
            if (SweepstakesMananger.Instance.ShouldShowEmailDialog())
            {
                EmailRequestManager.Instance.AttemptToCollectSweepstakes();
            }
        }
    }

    /// <summary>
    /// Runs every frame. When a sale ends while the sale container is visible, it repopulates;
    /// Populate then hides the container, so this fires only once. While a sale runs, it refreshes
    /// the countdown text.
    /// </summary>
    public void Update()
    {
        bool saleActive = SaleManager.Instance.ActiveSale != null;
        if (SaleContainer != null && SaleContainer.activeSelf && !saleActive)
        {
            Populate(VIPUserEx.CalculateVIPTier(UserManager.Instance.User), Config);
        }
        if (saleActive)
        {
            string remainingTime = SaleManager.Instance.FormatRemainingTime(SaleManager.Instance.ActiveSale);
            if (SaleTimeLeftText != null)
            {
                SaleTimeLeftText.gameObject.SetActive(!string.IsNullOrEmpty(remainingTime));
                if (SaleTimeLeftText.gameObject.activeSelf)
                {
                    SaleTimeLeftText.text = remainingTime;
                }
            }
        }
    }

    /// <summary>
    /// Hides the purchase content, invokes the completion callback given to Initialize, updates the
    /// purchase challenge and tries to grant the purchase seed. Closing is left to the executor's
    /// close event.
    /// </summary>
    protected void PurchaseSuccess()
    {
        if (PurchaseDialog != null)
        {
            PurchaseDialog.SetActive(false);
        }
        if (this.OnPurchaseComplete != null)
        {
            this.OnPurchaseComplete();
        }
        UILogic uiLogic = (UILogic)UnityEngine.Object.FindObjectOfType(typeof(UILogic));
        ChallengeManager.Instance.UpdatePurchaseChallenge(uiLogic, UserManager.Instance.User, true);
        RemoteSeedConfig.TryGrantPurchaseSeed();
    }
}
