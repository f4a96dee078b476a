/*
 * Asks the player for an email address in return for a credit reward. Start puts the reward amount
 * into the text and disables submit. Each input change re-validates the address and toggles the
 * submit button. Submitting stores the address on the user's stats, logs it, sends it to the
 * server and grants the credits right away without waiting for the reply, then refreshes the slot
 * machine's credit display and closes. Forfeit reports the refusal to the sweepstakes manager and
 * closes.
 */
using System.Collections.Generic;
using System.Net.Mail;
using Talvirio;
using Talvirio.Api;
using Talvirio.Api.Requests;
using Talvirio.Api.Responses;
using UnityEngine;

public class EmailRequest : DialogView
{
    private const int DEFAULT_REWARD = 1000;

    public tk2dUITextInput EmailInputBox;
    public tk2dUIItem SubmitButton;
    public tk2dUIItem ForfeitButton;
    public tk2dTextMesh RewardText;

    // Use this for initialization
    void Start () {
        // Replaces the "XXX" placeholder with the reward using thousands separators. For example,
        // 1000 becomes "1,000" in cultures that use commas.
        RewardText.text = RewardText.text.Replace("XXX", GetCreditReward().ToString("N0"));
        RewardText.Commit();
        EmailInputBox.enabled = true;
        EmailInputBox.Text = string.Empty;
        ToggleSendButtonEnabled(false);
        StatsManager.Instance.QuickEvent("emailRequestDialogView");
    }

    private void SubmitButtonClick()
    {
        if (IsValidEmail())
        {
            string emailAddress = EmailInputBox.Text;
            UserManager.Instance.User.Stats.RegisteredEmail = emailAddress;
            StatsManager.Instance.LogEvent("emailRequestSubmit", new Dictionary<string, object> {{"email", emailAddress}});
            SubmitEmailAddressRequest request = new SubmitEmailAddressRequest {Email = emailAddress };
            // The request's result only logs or records stats. The reward below is granted whether
            // or not the submission succeeds.
            TalvirioCore.Api.SubmitEmailAddress(request, SubmitEmailAddressHandler(emailAddress));

            int reward = GetCreditReward();
            UserManager.Instance.User.Credits += reward;
			StatsManager.Instance.AppendHeartbeatStatsData("Inflow", "emailRequest", reward);
            UpdateCredits();

            Close();
        }
        else
        {
            ToggleSendButtonEnabled(false);
        }
    }

    private void ForfeitButtonClick()
    {
        SweepstakesMananger.Instance.RejectEmailCollectionDialog();
        Close();
    }

    public void ClearButtonPressed()
    {
        EmailInputBox.Text = string.Empty;
        ToggleSendButtonEnabled(false);
    }

    public void OnEmailInput()
    {
        ToggleSendButtonEnabled(IsValidEmail());
    }

    private bool IsValidEmail()
    {
        try
        {
            MailAddress mailAddress = new MailAddress(EmailInputBox.Text);
            //Email extention is pulled out using host.
            return !string.IsNullOrEmpty(mailAddress.Host) && mailAddress.Host.Contains(".") && mailAddress.Host.IndexOf(".") < mailAddress.Host.Length - 2;
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// Disabling the collider blocks clicks, and the sprite swap shows green when enabled and gray
    /// when disabled.
    /// </summary>
    private void ToggleSendButtonEnabled(bool enable)
    {
        string spriteName = enable ? "ui_button_chrome_green" : "ui_button_chrome_gray";
        SubmitButton.GetComponent<Collider>().enabled = enable;
        tk2dSlicedSprite sprite = SubmitButton.GetComponentInChildren<tk2dSlicedSprite>();
        if (sprite)
        {
            sprite.SetSprite(spriteName);
        }
    }

    private TalvirioHandler SubmitEmailAddressHandler(string emailAddress)
    {
        return new TalvirioHandler(response =>
        {
            Debug.Log("Successfully submitted email: " + emailAddress);
            Talvirio.RocketNetwork.EmailAddresses.Add(emailAddress);
        },
        e =>
        {
            Debug.Log("Failed to submit email: " + emailAddress);
            StatsManager.Instance.QuickEvent("emailRequestFailed");
        },
        e =>
        {
            Debug.Log("Timed out trying to submit email: " + emailAddress);
            StatsManager.Instance.QuickEvent("emailRequestFailed");
        });
    }
    /// <summary>
    /// Pushes the new balance to the current slot machine UI, if one is present in the scene.
    /// </summary>
    private void UpdateCredits()
    {
        UILogic C = (UILogic)FindObjectOfType(typeof(UILogic));
        if (C != null && C.CurrentSlotMachineUI != null)
        {
            C.CurrentSlotMachineUI.UpdateCredits(UserManager.Instance.User.Credits);
        }
    }

    private int GetCreditReward()
    {
        SweepstakesConfig sweepstakesConfig = PlatformConstants.GetConfig<SweepstakesConfig>();
        // Uses 1000 credits when no sweepstakes config is available.
        return sweepstakesConfig != null ? sweepstakesConfig.EmailCollectionReward : DEFAULT_REWARD;
    }
}
