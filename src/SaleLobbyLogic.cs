/*
 * Manages the lobby sale button and the lobby pop-ups. Start hooks the button and starts a
 * once-per-second loop that shows, labels and hides the button as a sale comes and goes. It then
 * fires a lobby-type CRM intervention, if one is active and the "DisableCRMIntervention"
 * experiment is 0, and ends there. Otherwise it may show the sale dialog and then lets
 * PurchaseUILogic show its special deal.
 */
using System;
using System.Collections;
using UnityEngine;

public class SaleLobbyLogic : MonoBehaviour
{
    public tk2dUIItem SaleButton;
    public tk2dSprite SaleImage;
    public tk2dTextMesh SaleTimer;
    
    private UILogic UI { get; set; }

    private void Start()
    {
        UI = FindObjectOfType<UILogic>();
        if (SaleButton != null)
        {
            SaleButton.OnClick += SaleButton_OnClick;
        }
        StartCoroutine(SaleCheckCoroutine());
        //if experiment is enabled, ignore CRM intervention
        if (UserManager.Instance.GetExperiment("DisableCRMIntervention") == 0)
        {
            var CRMIntervention = ConfigManager.Instance.GetActiveIntervention();
            if (CRMIntervention != null)
            {
                if (CRMIntervention.Type == InterventionType.Lobby)
                {
                    CRMIntervention.Fire(UI);
                    // Returning here skips both the sale dialog and the special deal.
                    return;
                }
            }
        }

        var sale = SaleManager.Instance.ActiveSale;
        if (sale != null)
        {
            // The sale dialog is considered only when LastCompletedStage is null.
            if (StageManager.Instance.LastCompletedStage == null)
            {
                var timestamps = UserManager.Instance.User.SaleTimestamps;
                var timestampKey = sale.Key + "_LobbyDialog";
                // Cooldown is tracked per sale under the sale key plus "_LobbyDialog". With a
                // 4-hour cooldown, a dialog last shown 3 hours ago is skipped, while one shown 5
                // hours ago shows again and is restamped.
                if (!timestamps.ContainsKey(timestampKey) || DateTime.UtcNow - timestamps[timestampKey] >= sale.LobbyDialogCooldown)
                {
                    UI.ShowSaleDialog();
                    timestamps[timestampKey] = DateTime.UtcNow;
                }
            }
        }
        else if (SaleButton != null)
        {
            SaleButton.gameObject.SetActive(false);
        }
        var specialLogic = FindObjectOfType<PurchaseUILogic>();
        if (specialLogic != null)
            specialLogic.ShowSpecialDeal();
    }

    private void SaleButton_OnClick()
    {
        UI.ShowSaleDialog();
    }
    
    IEnumerator SaleCheckCoroutine()
    {
        while (true)
        {
            if (SaleManager.Instance.ActiveSale != null)
            {
                if (SaleButton != null && !SaleButton.gameObject.activeSelf)
                {
                    SaleButton.gameObject.SetActive(true);
                }
                
                if (SaleImage != null)
                {
                    // A sale with zero duration uses the no-timer art.
                    SaleImage.SetSprite(SaleManager.Instance.ActiveSale.Duration.TotalSeconds == 0 ? "CarouselSaleNoTimer" : "CarouselSale");
                }

                if (SaleTimer != null)
                {
                    string timeLeft = SaleManager.Instance.FormatRemainingTime(SaleManager.Instance.ActiveSale);
                    SaleTimer.gameObject.SetActive(!string.IsNullOrEmpty(timeLeft));
                    // Text is rewritten and committed only when it changed, and an empty remaining
                    // time hides the timer.
                    if (SaleTimer.gameObject.activeSelf && timeLeft != SaleTimer.text)
                    {
                        SaleTimer.text = timeLeft;
                        SaleTimer.Commit();
                    }
                }
            }
            else if (SaleButton != null && SaleButton.gameObject.activeSelf)
            {
                SaleButton.gameObject.SetActive(false);
            }
            yield return new WaitForSeconds(1f);
        }
    }
}
