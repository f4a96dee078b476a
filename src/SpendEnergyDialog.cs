/*
 * Asks the player to spend the resource named by ResourceConfig to unlock something, or sends them
 * to a purchase page when their balance is short. Init stores the cost, stat key and both
 * callbacks, and picks eligible or ineligible text from the current balance. The buy button checks
 * the balance again at press time, since it may have changed since Init. Buttons are wired in
 * Awake, and every buy press ends by closing the dialog.
 */
using System;

public class SpendEnergyDialog : DialogView
{
    public tk2dUIItem BuyButton;
    public tk2dUIItem CloseButton;
    public tk2dTextMesh Title;
    public tk2dTextMesh Body;
    public tk2dTextMesh ButtonText;

    private double m_unlockCost;
    private string m_statKey;
    private Action m_onUnlock;
    private Action m_onPurchaseComplete;

    private void Awake()
    {
        if (CloseButton != null)
        {
            CloseButton.OnClick += CloseButton_OnClick;
        }

        if (BuyButton != null)
        {
            BuyButton.OnClick += BuyButton_OnClick;
        }
    }

    private void CloseButton_OnClick()
    {
        Close();
    }

    private void BuyButton_OnClick()
    {
        ResourceConfig energyConfig = PlatformConstants.GetConfig<ResourceConfig>();

        // Without a resource config the press only closes the dialog.
        if (energyConfig == null)
        {
            this.Close();
            return;
        }

        double currentWalletAmount = UserManager.Instance.User.GetResource(energyConfig.ResourceName).Count;

        // The check is inclusive: a balance of 50 against a cost of 50 succeeds and leaves 0.
        if (currentWalletAmount >= m_unlockCost)
        {
            // The balance is deducted before the outflow is tracked and before the unlock callback
            // runs, so the callback sees the reduced amount.
            UserManager.Instance.User.SetResource(energyConfig.ResourceName, currentWalletAmount - m_unlockCost);
            // track the spense
            UserManager.Instance.User.Stats.TrackGenericOutflow(energyConfig.ResourceName, m_statKey, m_unlockCost);

            if (m_onUnlock != null)
                m_onUnlock();
        }
        else
        {
            StatsManager.Instance.LogEvent("outOfEnergy", new System.Collections.Generic.Dictionary<string, object>() { {"current_wallet", currentWalletAmount }, {"attempted_spend_amount", m_unlockCost} });

            UILogic UI = UnityEngine.Object.FindObjectOfType<UILogic>();
            if (UI != null)
            {
                // Only the purchase-complete callback is handed on; the unlock callback is not run
                // on this path.
                UI.ShowPurchaseDialog(m_statKey, string.Empty, m_onPurchaseComplete, energyConfig.PurchasePageName);
            }
        }
        this.Close();
    }

    public void Init(double unlockCost, string statKey, string eligibleTitle, string eligibleBody, string ineligibleBody, Action onUnlock, Action onPurchaseComplete)
    {
        m_unlockCost = unlockCost;
        m_statKey = statKey;
        m_onUnlock = onUnlock;
        m_onPurchaseComplete = onPurchaseComplete;

        ResourceConfig energyConfig = PlatformConstants.GetConfig<ResourceConfig>();
        if (UserManager.Instance.User.GetResource(energyConfig.ResourceName).Count >= m_unlockCost)
        {
            if (Title != null)
                Title.text = eligibleTitle;
 
            if (Body != null)
                Body.text = eligibleBody;

            if (ButtonText != null)
                ButtonText.text = m_unlockCost.ToString();
        }
        else
        {
            if (Title != null)
                Title.text = "Not enough Energy!";

            // ineligibleBody is a format string whose {0} receives the cost, e.g. "Need {0}" with
            // 25 gives "Need 25".
            if (Body != null)
                Body.text = string.Format(ineligibleBody, m_unlockCost);

            if (ButtonText != null)
                ButtonText.text = "Buy";
        }
    }
}
