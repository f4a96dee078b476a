/*
 * Drives the lobby's buy-credits buttons and an optional timed special deal. Start wires whichever
 * purchase buttons exist. When both the deal button and the deal purchase button are present, it
 * asks SpecialOfferManager for an active deal and tracks it with a user resource count and a
 * stored "SpecialDealEnd" date. ToggleBuyButtons switches between the plain purchase button and
 * the deal pair. Update ticks the deal timer and switches back once it reports expiry.
 * SaleLobbyLogic calls ShowSpecialDeal, which opens the deal dialog only on the visit where this
 * offer version was first marked as seen.
 */
using System;
using UnityEngine;

public class PurchaseUILogic : MonoBehaviour
{
    public tk2dUIItem PurchaseButton;
    public tk2dUIItem PurchaseButtonLong;
    public tk2dUIItem PurchaseButtonWithDeal;
    public tk2dUIItem PurchaseButtonExtra; 
    public tk2dUIItem DealButton;
    public tk2dUIItem SecondaryPurchaseButton;
    public GameObject OptionalScaledParent;
    public CountdownTimer DealTimer;
    private SpecialOffer SpecialDeal;
    private bool EligibleToShow = false;

    public Action OnPurchaseComplete { get; set; }

    private UILogic UI { get; set; }

    private void Start()
    {
        UI = FindObjectOfType<UILogic>();
        if (SecondaryPurchaseButton != null)
        {
            SecondaryPurchaseButton.OnClick += SecondaryPurchaseButton_OnClick;    
        }
        if (PurchaseButtonExtra != null)
        {
            PurchaseButtonExtra.OnClick += PurchaseButton_OnClick;
        }
        // The long button replaces the standard one, and with it present the deal path is never
        // set up. Without it, PurchaseButton must be assigned, since that branch uses it with no
        // null check.
        if(PurchaseButtonLong != null)
        {
            PurchaseButtonLong.OnClick += PurchaseButton_OnClick;
            PurchaseButtonLong.gameObject.SetActive(true);
            if (PurchaseButton != null) this.PurchaseButton.gameObject.SetActive(false);
        }
        else
        {
            this.PurchaseButton.OnClick += PurchaseButton_OnClick;
            this.PurchaseButton.gameObject.SetActive(true);
            if (PurchaseButtonWithDeal != null && DealButton != null)
            {
                PurchaseButtonWithDeal.OnClick += PurchaseButton_OnClick;
                DealButton.OnClick += DealButton_OnClick;

                SpecialDeal = SpecialOfferManager.Instance.GetActiveOffer<SpecialDealTrigger, TriggerParams>(new TriggerParams());
                if (SpecialDeal != null)
                {
                    // A stored count below the offer version means this version is unseen. For
                    // example, with version 3 and a stored count of 2, the count becomes 3 and a
                    // fresh Duration-minute timer starts. Later visits then take the else branch.
                    if (UserManager.Instance.User.GetResource(SpecialDeal.Key).Count < SpecialDeal.OfferVersion)
                    {
                        //mark it as seen
                        UserManager.Instance.User.GetResource(SpecialDeal.Key).Count = SpecialDeal.OfferVersion;
                        //set the end timer
                        UserManager.Instance.User.SetDate("SpecialDealEnd", System.DateTime.UtcNow.AddMinutes(SpecialDeal.Duration));
                        ToggleBuyButtons(true);
                        if (DealTimer != null)
                        {
                            DealTimer.SetEnd(UserManager.Instance.User.GetDate("SpecialDealEnd").Value);
                        }
                        EligibleToShow = true;
                    }
                    else
                    {
                        // With no stored end date the difference is null. That case counts as
                        // expired, the same as zero or negative time left.
                        var deff = UserManager.Instance.User.GetDate("SpecialDealEnd") - DateTime.UtcNow;
                        if (deff != null && deff.Value.TotalSeconds > 0)
                        {
                            ToggleBuyButtons(true);
                            if (DealTimer != null)
                            {
                                DealTimer.SetEnd(UserManager.Instance.User.GetDate("SpecialDealEnd").Value);
                            }
                        }
                        else
                        {
                            ToggleBuyButtons(false);
                        }
                    }
                }
                else
                {
                    ToggleBuyButtons(false);
                }
            }
        }

        // In the long-button layout, both buttons get yellow sprites on their first tk2dSprite
        // child.
        if (PurchaseButtonLong != null)
        {
            if (this.PurchaseButton != null) {
                var sprite = this.PurchaseButton.GetComponentsInChildren<tk2dSprite> ();
                if (sprite != null && sprite.Length > 0)
                {

                    var maskSprite = sprite [0];
                            maskSprite.SetSprite ("ui_top_button_buycredits_yellow");
                }
            }
            if (this.PurchaseButtonLong != null)
            {
                var sprite = this.PurchaseButtonLong.GetComponentsInChildren<tk2dSprite>();
                if (sprite != null && sprite.Length > 0)
                {

                    var maskSprite = sprite[0];
                    // The long sprite is applied only if the collection has it; GetSpriteIdByName
                    // returns -1 when the name is not found.
                    if (maskSprite.Collection.GetSpriteIdByName("ui_top_button_buycredits_yellow_long") != -1)
                    {
                        maskSprite.SetSprite("ui_top_button_buycredits_yellow_long");
                    }

                }
            }
        }

    }

    void Update()
    {
        // The timer ticks only while the deal button is visible, so Update does nothing once the
        // deal is hidden.
        if(DealButton != null && DealButton.gameObject != null && DealButton.gameObject.activeSelf && DealTimer != null)
        {
            bool expired = DealTimer.UpdateTimer();
            if (expired)
            {
                ToggleBuyButtons(false);
            }
        }
    }
    private void PurchaseButton_OnClick()
    {
            var location = StatsManager.Instance.GameLocation;
            UI.ShowPurchaseDialog(location, string.Empty, OnPurchaseComplete, "MainPage");

    }
    private void SecondaryPurchaseButton_OnClick()
    {
        var RewardConfig = PlatformConstants.GetConfig<ResourceConfig>();
        if (RewardConfig != null)
        {
            UI.ShowPurchaseDialog(StatsManager.Instance.GameLocation, string.Empty, OnPurchaseComplete, RewardConfig.PurchasePageName);
        }
    }
    private void DealButton_OnClick()
    {
        // The callback handed to the dialog sets both the stored end and the timer to now. A later
        // visit then finds no time left and shows the plain button.
        UnityRunner.Instance.StartCoroutine(SpecialDealDialog.LoadSpecialDealDialog(SpecialDeal, () => 
        {
            UserManager.Instance.User.SetDate("SpecialDealEnd", System.DateTime.UtcNow);
            DealTimer.SetEnd(System.DateTime.UtcNow);
        }, true));
    }

    public void ShowSpecialDeal()
    {
        // EligibleToShow is set only when Start has just marked a new offer version as seen.
        if (EligibleToShow)
        {
            DealButton_OnClick();
        }
    }

    /// <summary>
    /// True shows the deal purchase button and deal button and hides the plain button; false does
    /// the reverse. Each one missing is skipped.
    /// </summary>
    public void ToggleBuyButtons(bool DealActive)
    {
        if(PurchaseButton != null && PurchaseButton.gameObject != null)
        {
            PurchaseButton.gameObject.SetActive(!DealActive);
        }
        if (PurchaseButtonWithDeal != null && PurchaseButtonWithDeal.gameObject != null)
        {
            PurchaseButtonWithDeal.gameObject.SetActive(DealActive);
        }
        if (DealButton != null && DealButton.gameObject != null)
        {
            DealButton.gameObject.SetActive(DealActive);
        }
    }
}
