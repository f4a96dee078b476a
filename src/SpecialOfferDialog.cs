/*
 * Shows a discounted purchase offer: a percentage badge, the credit grant, the old and new price,
 * and an optional downloaded image. LoadSpecialOfferDialog downloads the image when a URL is set,
 * then creates, initializes and queues the dialog. Initialize resolves the purchase package and
 * fills the labels from it. The purchase button opens a PurchaseExecutor dialog, whose success
 * hides this one and runs the caller's callback. Close stamps the offer's LastViewed time, raises
 * OnClosed and logs a cancel event.
 */
using UnityEngine;
using System;
using System.Collections;
using Holoville.HOTween;

public class SpecialOfferDialog : DialogView
{
    public Transform scaleRoot;
    public tk2dTextMesh PercentageDiscount;
    public tk2dTextMesh PercentageDiscountShadow;

    public tk2dUIItem CloseButton;
    public tk2dUIItem PurchaseButton;
    public tk2dTextMesh CreditAmount;

    public tk2dTextMesh WasDollarCost;
    public tk2dTextMesh WasCentCost;

    public tk2dTextMesh NowDollarCost;
    public tk2dTextMesh NowDollarCostShadow;

    public tk2dTextMesh NowCentCost;
    public tk2dTextMesh NowCentCostShadow;

    public event Action OnClosed;
    public tk2dSprite OfferImage;

    private SpecialOffer CurrentOffer;
    private Action ExternalOnPurchaseComplete;

    private PurchasePackage Package;

    public static IEnumerator LoadSpecialOfferDialog(SpecialOffer offer)
    {
        UILogic UI = GameObject.FindObjectOfType<UILogic>();
        
        SpecialOfferDialog specialOfferInstance = null;

        if (!string.IsNullOrEmpty(offer.ImageURL))
        {
            UnityEngine.Networking.UnityWebRequest www = UnityEngine.Networking.UnityWebRequest.GetTexture(offer.ImageURL);

            yield return www.Send();
            // With a URL, the dialog is built only if the texture arrives; a failed download means
            // no dialog is queued.
            if (UnityWebRequestEx.IsSuccessfulRequest(www) && (www.downloadHandler as UnityEngine.Networking.DownloadHandlerTexture).texture != null)
            {
                specialOfferInstance = UI.DialogManager.CreateDialog<SpecialOfferDialog>(offer.PrefabName, "DialogPrefabs/");

                specialOfferInstance.Initialize(offer, null, (www.downloadHandler as UnityEngine.Networking.DownloadHandlerTexture).texture);
            }
        }
        else
        {
            specialOfferInstance = UI.DialogManager.CreateDialog<SpecialOfferDialog>(offer.PrefabName, "DialogPrefabs/");
            // Without a URL, Initialize runs with no callback and no image override, so OfferImage
            // keeps whatever the prefab set.
            specialOfferInstance.Initialize(offer);
        }

        if (specialOfferInstance != null)
        {
            UI.DialogManager.Queue(specialOfferInstance);
        }
    }

    void Start()
    {
    }

    public void Initialize(SpecialOffer offer, Action onPurchaseComplete = null, Texture2D offerImageOverride = null)
    {
        CurrentOffer = offer;

        // Store the package that we will purchase
        Package = PlatformConstants.PurchaseManager.GetPackageByName(offer.PackageName);

        // An unknown package name returns before any label is filled or any button is wired.
        if (Package == null)
        {
            Debug.LogError("Invalid package set in Special Offer: " + offer.PackageName);
            return;
        }

        if (PercentageDiscount != null && PercentageDiscount.gameObject != null)
        {
            // The discount is stored as a fraction and floored after scaling, e.g. 0.375 becomes
            // 37; the same text goes to the shadow label.
            string PercentageText = string.Format("{0:n0}", Mathf.Floor(CurrentOffer.PercentageDiscount * 100));
            PercentageDiscountShadow.text = PercentageText;
            PercentageDiscount.text = PercentageText;
        }

        // register button events
        CloseButton.OnClick += CloseButton_OnClick;
        this.PurchaseButton.OnClick += PurchaseButton_OnClick;

        if (CreditAmount != null)
        {
            CreditAmount.text = String.Format("{0:n0}", Package.GetGrantValue("Credits"));
        }

        // Prices are handled as cents. Without a custom format, dollars are floored and cents
        // shown in their own label, e.g. 499 gives $4 and .99.
        if (string.IsNullOrEmpty(offer.OldPriceFormat))
        {
            if (WasDollarCost != null)
                WasDollarCost.text = String.Format("${0:n0}", Mathf.Floor((float)Package.OriginalPrice / 100));

            if (WasCentCost != null && WasCentCost.gameObject != null)
                WasCentCost.text = String.Format(".{0:00}", (Package.OriginalPrice % 100));
        }
        else
        {
            // A custom format receives the whole price in dollars as one float, e.g. 499 becomes
            // 4.99, and the cent label is not touched.
            if (WasDollarCost != null)
                WasDollarCost.text = String.Format(offer.OldPriceFormat, ((float)Package.OriginalPrice / 100));
        }

        if (string.IsNullOrEmpty(offer.NewPriceFormat))
        {
            if (NowDollarCost != null)
            {
                NowDollarCost.text = String.Format("${0:n0}", Mathf.Floor((float)Package.Price / 100));

                if (NowDollarCostShadow != null)
                {
                    // Shadow labels copy the finished text so both layers match.
                    NowDollarCostShadow.text = NowDollarCost.text;
                }
            }
            if (NowCentCost != null && NowCentCost.gameObject != null)
            {
                NowCentCost.text = String.Format(".{0:00}", (Package.Price % 100));

                if (NowCentCostShadow != null)
                {
                    NowCentCostShadow.text = NowCentCost.text;
                }
            }
        }
        else
        {
            if (NowDollarCost != null)
                NowDollarCost.text = String.Format(offer.NewPriceFormat, ((float)Package.Price / 100));
        }

        // When the base dialog is not animating in, the scale root grows from zero back to its
        // authored scale over half a second.
        if (!animateIn)
        {
            Vector3 oldScale = scaleRoot.localScale;
            scaleRoot.localScale = Vector3.zero;

            HOTween.To(scaleRoot, 0.5f, new TweenParms().Prop("localScale", oldScale));

        }

        // Stored here and run only from the purchase executor's success handler.
        ExternalOnPurchaseComplete = onPurchaseComplete;

        if (offerImageOverride != null)
        {
            // The downloaded texture becomes a one-sprite collection named Image, covering the
            // whole texture with its anchor at the centre, at 33 pixels per metre.
            tk2dSpriteCollectionData collection = tk2dSpriteCollectionData.CreateFromTexture(
                offerImageOverride,
                tk2dSpriteCollectionSize.PixelsPerMeter(33f),
                new string[] { "Image" },
                new Rect[] { new Rect(0, 0, offerImageOverride.width, offerImageOverride.height) },
                new Vector2[] { new Vector2(offerImageOverride.width / 2f, offerImageOverride.height / 2f) });

            OfferImage.SetSprite(collection, "Image");
            OfferImage.SortingOrder = 3;
            OfferImage.gameObject.SetActive(true);
        }

        StatsManager.Instance.LogEvent("offerDialogView", new System.Collections.Generic.Dictionary<string, object>() { { "offerName", CurrentOffer.Key } });
    }

    public void PurchaseButton_OnClick()
    {
        UILogic UI = (UILogic)GameObject.FindObjectOfType(typeof(UILogic));
        // Without a UILogic in the scene no purchase dialog opens, but the click is still logged.
        if (UI != null)
        {
            var dialog = (Assets.Payments.PurchaseExecutor)UI.DialogManager.CreateDialog<Assets.Payments.PurchaseExecutor>("PurchaseExecutor", "DialogPrefabs/");

            // The GameObject is captured so the success handler can hide this dialog; Unity's null
            // check skips it if the object has been destroyed by then.
            GameObject capturedGO = gameObject;
            dialog.OnSuccess += () =>
            {
                if (capturedGO != null)
                    capturedGO.SetActive(false);

                if (ExternalOnPurchaseComplete != null)
                    ExternalOnPurchaseComplete();
            };
            // Whenever the executor raises OnClose, this offer closes too, which stamps LastViewed
            // and logs offerDialogCancel.
            dialog.OnClose += Close;
            dialog.Init(Package, "SpecialOffer", Package.Name, true);

            UI.DialogManager.Queue(dialog, true);
        }

        StatsManager.Instance.LogEvent("offerDialogClick", new System.Collections.Generic.Dictionary<string, object>() { { "offerName", CurrentOffer.Key } });
    }

    public override void Close()
    {
        // LastViewed is stamped in UTC on every close, whether it comes from the close button or
        // from the executor.
        CurrentOffer.LastViewed = DateTime.UtcNow;

        if (OnClosed != null)
            OnClosed();

        base.Close();

        StatsManager.Instance.LogEvent("offerDialogCancel", new System.Collections.Generic.Dictionary<string, object>() { { "offerName", CurrentOffer.Key } });
    }

    private void CloseButton_OnClick()
    {
        Close();
    }
}
