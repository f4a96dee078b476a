/*
 * Shows a popup for one game event. Start wires the two buttons and grows the dialog from zero
 * scale. Init fills in the event image, the countdown text and the colours. Open starts a
 * coroutine that refreshes the countdown once a second until Close stops it. The action button may
 * open the purchase dialog when an active modifier asks for it, and for a promotion event with a
 * buy package it queues a purchase executor for an upsell package picked by experiment variant.
 * Close unhooks both buttons and logs a cancel event with the event key, and it runs at the end of
 * every action click.
 */
using UnityEngine;
using System.Collections;
using Engine;
using Holoville.HOTween;
using System.Collections.Generic;

public class GameEventDialog : DialogView
{
    public tk2dUIItem ActionButton;
    public tk2dUIItem CloseButton;
    public tk2dTextMesh TimeRemaining;
    public tk2dTextMesh ComingSoon;
    public tk2dSprite EventImage;

    GameEvent activeEvent;
    Coroutine timeUpdate;

    void Start()
    {
        if(ActionButton != null)
            ActionButton.OnClick += ActionButton_OnClick;
        if(CloseButton != null)
            CloseButton.OnClick += CloseButton_OnClick;

        // Keeps the scale set on the prefab so the tween can grow the dialog from zero back to it
        // over half a second.
        var scale = transform.localScale;
        transform.localScale = Vector3.zero;

        HOTween.To(transform, 0.5f, new TweenParms()
            .Prop("localScale" , scale));
    }

    public void Init(GameEvent activeEvent, Texture2D eventImage)
    {
        this.activeEvent = activeEvent;
        // Wraps the texture in a runtime sprite collection with one sprite named "Image". The
        // sprite covers the whole texture and is anchored at its centre, so a 400x300 texture gets
        // anchor (200, 150).
        var sp = tk2dSpriteCollectionData.CreateFromTexture(eventImage, tk2dSpriteCollectionSize.PixelsPerMeter(2), new string[] { "Image" }, new Rect[] { new Rect(new Vector2(0, 0), new Vector2(eventImage.width, eventImage.height)) }, new Vector2[] { new Vector2(eventImage.width / 2f, eventImage.height / 2f) });
        EventImage.SetSprite(sp, "Image");
        // Sorting order 2 draws the image above siblings left at a lower order.
        EventImage.SortingOrder = 2;
        EventImage.gameObject.SetActive(true);

        // Sets the countdown once here so it shows at once; the coroutine started in Open
        // refreshes it after that.
        TimeRemaining.text = GameEventManager.Instance.FormatRemainingTime(activeEvent);
        TimeRemaining.color = activeEvent.FontColor;
        ComingSoon.text = activeEvent.ComingSoon;
        ComingSoon.color = activeEvent.FontColor;


        StatsManager.Instance.LogEvent("gameEventDialogView", new Dictionary<string, object>{ {"event", activeEvent.Key} });
    }
    /// <summary>
    /// Refreshes the countdown every second for as long as the coroutine runs. Only Close stops it,
    /// through the handle saved in Open.
    /// </summary>
    IEnumerator UpdateTimeRemaining()
    {
        while(true)
        {
            yield return new WaitForSeconds(1);
            if(activeEvent != null)
                TimeRemaining.text = GameEventManager.Instance.FormatRemainingTime(activeEvent);
        }
    }

    void CloseButton_OnClick()
    {
        Close();
    }
    void ActionButton_OnClick()
    {
        // Only the first active PurchaseDialogModifier is checked. Its Action must be exactly
        // "Open" for the purchase dialog to be shown.
        PurchaseDialogModifier dlgModifier = Modifier.GetFirstActive<PurchaseDialogModifier>();
        if(dlgModifier != null)
        {
            if(dlgModifier.Action == "Open")
            {	
                UILogic logic =(UILogic) FindObjectOfType(typeof(UILogic));
                if(logic != null)
                    logic.ShowPurchaseDialog("game_event_dialog", string.Empty, null, "MainPage");	
            }
        }

        if(this.activeEvent is PromotionEvent)
        {
            PromotionEvent evt = this.activeEvent as PromotionEvent;
            // Only promotion events whose BuyActionPackage is not empty lead to an upsell. The
            // lobby must also be present in the scene.
            if(evt.BuyActionPackage != string.Empty)
            {
                LobbyOrthoLogic lobby = FindObjectOfType<LobbyOrthoLogic>();
                if(lobby != null)
                {        
                    var packages = PlatformConstants.PurchaseManager.GetPackagesForPage("PromotionUpsellPage", 2);

                    // The experiment variant is used directly as an index into the package list,
                    // so variant 0 picks the first package and variant 1 picks the second.
                    int variant = UserManager.Instance.GetExperiment("EventUpsell");
                    var package = packages[variant];

                    UILogic logic =(UILogic) FindObjectOfType(typeof(UILogic));

                    if(logic != null)
                    { 
                        // Captures the GameObject so the success callback can hide this dialog
                        // even after the method has returned.
                        var go = gameObject;
                        var purExecutor = logic.DialogManager.CreateDialog<Assets.Payments.PurchaseExecutor>("PurchaseExecutor");
                        purExecutor.OnSuccess += (() => 
                        {
                            if(go != null) { go.SetActive(false); }    
                        });
                        // Closing the purchase executor also closes this dialog.
                        purExecutor.OnClose += Close;
                        purExecutor.Init(package, "PromotionEventDialog", string.Empty, true);
                        logic.DialogManager.Queue(purExecutor, true);
                    }
                }
            }
        }

        // Reached whether or not a purchase flow was queued, so every action click closes the
        // dialog.
        Close();
    }

    public override void Open()
    {
        base.Open();
        // The handle is kept so that Close can stop this exact coroutine.
        timeUpdate = StartCoroutine(UpdateTimeRemaining());
    }

    public override void Close ()
    {
        StopCoroutine(timeUpdate);
        ActionButton.OnClick -= ActionButton_OnClick;
        CloseButton.OnClick -= CloseButton_OnClick;
        base.Close ();

        // The cancel event is logged after base.Close, with the key of the event given to Init.
        StatsManager.Instance.LogEvent("gameEventDialogCancel", new Dictionary<string, object>{ {"event", activeEvent.Key} });
    }
}
