/*
 * Extends the special offer dialog with an optional countdown to a deal end date stored on the
 * user. LoadSpecialDealDialog is a coroutine. When the offer has an image URL, it downloads the
 * texture first and builds the dialog only on success. Without a URL, it builds the dialog at once
 * with no image. Any dialog built is initialized, then queued with the dialog manager, and Update
 * ticks the timer each frame while it is active.
 */
using UnityEngine;
using System.Collections;
using System;

public class SpecialDealDialog : SpecialOfferDialog
{
    public static IEnumerator LoadSpecialDealDialog(SpecialOffer offer, Action onPurchaseComplete, bool CountdownTimer)
    {
        UILogic UI = GameObject.FindObjectOfType<UILogic>();

        SpecialDealDialog specialDealInstance = null;

        if (!string.IsNullOrEmpty(offer.ImageURL))
        {
            UnityEngine.Networking.UnityWebRequest www = UnityEngine.Networking.UnityWebRequest.GetTexture(offer.ImageURL);

            yield return www.Send();
            // A failed download or a missing texture leaves the instance null, so nothing is
            // queued and the offer is not shown.
            if (UnityWebRequestEx.IsSuccessfulRequest(www) && (www.downloadHandler as UnityEngine.Networking.DownloadHandlerTexture).texture != null)
            {
                specialDealInstance = UI.DialogManager.CreateDialog<SpecialDealDialog>(offer.PrefabName, "DialogPrefabs/");

                specialDealInstance.Initialize(offer, onPurchaseComplete, (www.downloadHandler as UnityEngine.Networking.DownloadHandlerTexture).texture, CountdownTimer);
            }
        }
        else
        {
            specialDealInstance = UI.DialogManager.CreateDialog<SpecialDealDialog>(offer.PrefabName, "DialogPrefabs/");
            specialDealInstance.Initialize(offer, onPurchaseComplete, null, CountdownTimer);
        }

        if (specialDealInstance != null)
        {
            UI.DialogManager.Queue(specialDealInstance);
        }
    }

    public CountdownTimer Timer;

    public void Initialize(SpecialOffer offer, Action onPurchaseComplete = null, Texture2D offerImageOverride = null, bool SpecialDealCountdown = false)
    {
        base.Initialize(offer, onPurchaseComplete, offerImageOverride);

        if (Timer != null && Timer.gameObject != null && SpecialDealCountdown)
        {
            Timer.gameObject.SetActive(true);
            // Reads the stored SpecialDealEnd date with .Value, so the countdown path expects that
            // date to be set on the user.
            Timer.SetEnd(UserManager.Instance.User.GetDate("SpecialDealEnd").Value);
        }
        else if (Timer != null && Timer.gameObject != null)
        {
            // Without a countdown request the timer object is hidden, which also stops Update from
            // ticking it.
            Timer.gameObject.SetActive(false);
        }
    }

    private void Update()
    {
        if (Timer != null && Timer.gameObject != null && Timer.gameObject.activeSelf)
        {
            Timer.UpdateTimer();
        }
    }
}
