/*
 * Decides when to show the app-rating prompt after a big win and routes the player's star choice
 * to the follow-up dialog. TryFire needs a win multiplier of at least 10, no LastRatingDate or one
 * more than 11 days old, and a RatingSessionDays count of at least 3. When all three hold, it
 * queues a RateAppDialog. A 5-star choice queues RateAppRequest, whose OK records the date and
 * opens the configured URL; any other rating queues RateAppFeedback, whose OK opens a support
 * email. Each dialog's close or OK path ends in Close, which clears IsOpen and raises OnClose.
 */
using System;
using Engine;
using Holoville.HOTween;
using UnityEngine;
using System.Collections.Generic;

public class RateAppFlow : MonoBehaviour
{
    public FlyupText FlyupTextPrefab;

    public bool ShouldFireOnLobbyLoad;

    public bool IsOpen;
    private RateAppDialog rateAppDialogInstance;

    // Event handlers
    public event Action OnCreditUpdate;
    public event Action OnClose;

    // Use this for initialization
    void Start()
    {
        ShouldFireOnLobbyLoad = false;
        IsOpen = false;
    }

    private void RateAppRequest_OnOKButton()
    {
        // Only this accept path writes LastRatingDate in this class, so cancelling the request or
        // choosing feedback leaves the 11-day wait in TryFire based on the earlier date.
        UserManager.Instance.User.SetDate("LastRatingDate", DateTime.UtcNow);
        StatsManager.Instance.LogEvent("reviewRequestDialogAccept", StatsManager.Instance.BuildPlayerStateStats());
        var config = PlatformConstants.GetConfig<RateAppConfig>();
        // The URL opens only when a RateAppConfig exists, but the flow closes either way.
        if (config != null)
        {
            Util.OpenURL(config.Url);
        }
        Close();
    }

    private void RateAppFeedback_OnOKButton()
    {
        StatsManager.Instance.LogEvent("emailFeedbackRequestDialogAccept", StatsManager.Instance.BuildPlayerStateStats());
        UserManager.Instance.InvokeSupportEmail("RateApp", null);
        Close();
    }

    private void RateAppDialog_OnStar(int rating)
    {
        // Add logging
        Dictionary<string, object> logStats = StatsManager.Instance.BuildPlayerStateStats();
        logStats["starRating"] = rating.ToString();
        StatsManager.Instance.LogEvent("rateDialogStarClicked", logStats);

        // Only a rating of exactly 5 leads to the review request; ratings 1 to 4 go to the
        // feedback dialog.
        if (rating == 5)
        {
            StatsManager.Instance.LogEvent("reviewRequestDialogView", StatsManager.Instance.BuildPlayerStateStats());

            var ui = (UILogic)FindObjectOfType(typeof(UILogic));
            var dialog = ui.DialogManager.CreateDialog<RateAppRequest>("RateAppRequest", "DialogPrefabs/");
            // The child dialog raises OnClose only from its close button and OnOKButton only from
            // OK, so each path calls this flow's Close once.
            dialog.OnClose += Close;
            dialog.OnOKButton += RateAppRequest_OnOKButton;
            ui.DialogManager.Queue(dialog, blocking: false);
        }
        else
        {
            StatsManager.Instance.LogEvent("emailFeedbackRequestDialogView", StatsManager.Instance.BuildPlayerStateStats());

            var ui = (UILogic)FindObjectOfType(typeof(UILogic));
            var dialog = ui.DialogManager.CreateDialog<RateAppFeedback>("RateAppFeedback", "DialogPrefabs/");
            dialog.OnClose += Close;
            dialog.OnOKButton += RateAppFeedback_OnOKButton;
            ui.DialogManager.Queue(dialog, blocking: false);
        }

        // Saves and raises OnCreditUpdate for every rating, after the follow-up dialog is queued.
        UserManager.Instance.Save(true);
        if (OnCreditUpdate != null)
        {
            OnCreditUpdate();
        }
    }

    void Close()
    {
        IsOpen = false;

        // Fire the OnClose of our Flow
        if (OnClose != null)
        {
            OnClose();
        }
    }

    public bool TryFire(double winMultiplier)
    {
        if (winMultiplier >= 10)
        {            
            // Example: a last rating 12 days ago gives 12 > 11 and passes; exactly 11.0 days does
            // not.
            if (!UserManager.Instance.User.GetDate("LastRatingDate").HasValue ||
                (DateTime.UtcNow - UserManager.Instance.User.GetDate("LastRatingDate").Value).TotalDays > 11)
            {
                var resource = UserManager.Instance.User.GetResource("RatingSessionDays");
                if (resource.Count >= 3)
                {
                    IsOpen = true;
                    // Resetting the count means another three session days must build up before
                    // the next prompt.
                    resource.Count = 0;

                    var ui = (UILogic)FindObjectOfType(typeof(UILogic));
                    rateAppDialogInstance = ui.DialogManager.CreateDialog<RateAppDialog>("RateAppDialog", "DialogPrefabs/");
                    rateAppDialogInstance.OnClose += Close;
                    rateAppDialogInstance.OnStar += RateAppDialog_OnStar;
                    ui.DialogManager.Queue(rateAppDialogInstance, blocking: false);

                    StatsManager.Instance.LogEvent("rateDialogView", StatsManager.Instance.BuildPlayerStateStats());
                    return true;
                }
            }
        }

        // Also reached when the checks fail, so a dialog from an earlier fire that is still active
        // keeps TryFire returning true.
        if (rateAppDialogInstance != null && rateAppDialogInstance.gameObject.activeInHierarchy)
        {
            return true;
        }

        return false;
    }
}
