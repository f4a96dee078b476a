/*
 * Switches a gift dialog between an inbox of received gift requests and a panel for sending gifts.
 * Init fetches the pending requests, picks one panel, shows it and hides the other. For the inbox,
 * it also loads the friend list if it is not loaded yet. OnSendGift, passed to the inbox, switches
 * to the sending panel, and Close logs which panel was open when the dialog was cancelled.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FBGiftDialog : DialogView
{
    public enum Page{
        DEFAULT,
        GIFTING,
        INBOX
    }
    public MFSDialog Mfs;
    public FBGiftInbox Inbox;
    private System.Action<int> OnGiftOpened;

    /// <summary>
    /// Makes sure the user's pending gift sends dictionary exists before any panel uses it.
    /// </summary>
    public void Start() {
        if (UserManager.Instance.User.PendingGiftSends == null) {
            UserManager.Instance.User.PendingGiftSends = new Dictionary<string, System.DateTime>();
        }
    }

    public void Init(System.Action<int> onGiftOpened, Page page = Page.DEFAULT, bool force_page = false) {
        OnGiftOpened = onGiftOpened;
        FacebookManager.Instance.GetRequests(requests => {
            if(requests == null) {
                requests = new List<FBRequest>();
            }
            // With force_page, only GIFTING opens the send panel. Otherwise GIFTING opens it, and
            // so does DEFAULT when no gift is available from the server and there are no requests.
            // For example, DEFAULT with two requests shows the inbox.
            bool openMFS = force_page
                ? page == Page.GIFTING
                : (page == Page.DEFAULT && !UserManager.Instance.CanGetGiftFromRocket() && requests.Count == 0) || page == Page.GIFTING;
            if (openMFS) {
                MFSOpenStats();

                if (Inbox != null && Inbox.gameObject != null) {
                    Inbox.gameObject.SetActive(false);
                }

                if (Mfs == null || Mfs.gameObject == null) {
                    return;
                }

                Mfs.gameObject.SetActive(true);
                Mfs.Init();
            } else {
                if (Inbox == null || Inbox.gameObject == null) {
                    return;
                }

                Inbox.gameObject.SetActive(true);
                Inbox.ClearDisplay();
                StatsManager.Instance.QuickEvent("acceptGiftsDialogView");

                // When the local user or their friends are not loaded yet, the inbox is filled
                // after loading. The null checks cover a dialog destroyed in the meantime.
                if (FacebookManager.Instance.LocalUser == null || FacebookManager.Instance.LocalUser.Friends == null) {
                    FacebookManager.Instance.LoadRemoteOrCachedUser(user => {
                        if (Inbox != null && Inbox.gameObject != null && user != null && user.Friends != null) {
                            Inbox.Populate(requests, user.Friends, OnSendGift, OnGiftOpened);
                        }
                    });
                } else {
                    Inbox.Populate(requests, FacebookManager.Instance.LocalUser.Friends, OnSendGift, OnGiftOpened);
                }

                if (Mfs != null && Mfs.gameObject != null) {
                    Mfs.gameObject.SetActive(false);
                }
            }
        }, true);
    }

    /// <summary>
    /// Logs the ids of friends who play and friends who don't, but only when the non-playing friend
    /// list comes back non-null.
    /// </summary>
    private void MFSOpenStats() {
        FacebookManager.Instance.GetAppFriends(appFriends => {
            FacebookManager.Instance.GetNonAppFriends(nonAppFriends => {
                if (nonAppFriends == null)
                {
                    return;
                } 
                StatsManager.Instance.LogEvent("sendGiftsDialogView",
                    new Dictionary<string, object>
                    {
                        {"playingfriends", appFriends.Select(f => f.Id).ToList()},
                        {"suggestedFriends", nonAppFriends.Select(f => f.Id).ToList()}
                    });
            });
        });
    }

    void OnSendGift()
    {
        MFSOpenStats();
        Inbox.gameObject.SetActive(false);
        Mfs.gameObject.SetActive(true);
        Mfs.Init();
    }

    public override void Close()
    {
        // Deselecting the search box is done only while the on-screen keyboard is visible.
        if (TouchScreenKeyboard.visible)
        {
            Mfs.SearchBox.InputDeselected();
        }
        // Picks the cancel event by whether the send panel is active at the moment of closing.
        StatsManager.Instance.QuickEvent(Mfs.gameObject.activeSelf ? "sendGiftsDialogCancel" : "acceptGiftsDialogCancel");
        base.Close();
    }
}
