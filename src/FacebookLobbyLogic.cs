/*
 * Manages the lobby's Facebook features. On start it either hides all Facebook buttons when the
 * platform config disables Facebook, or syncs the user's persisted data, offers a login prompt,
 * checks email permission and wires the gift, inbox and login buttons. A coroutine and the resume
 * handler keep the gift badge count fresh through RequestBadgeUpdate. The login prompt leads to
 * TryGrantFacebookBonus, whose callback OnGetFacebookUser grants a one-time credit bonus marked by
 * the FBLoginBonus resource, attaches the Facebook persistence and saves. Static flags limit the
 * sync attempt and the automatic login prompt to once per run across lobby instances.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using System;
using Talvirio;

[Serializable]
public class FacebookLobbyLogic : MonoBehaviour
{
    /// <summary>
    /// Static, so it survives lobby reloads; it is set when the sync starts and again after a
    /// successful Facebook link.
    /// </summary>
    private static bool TriedFBSync = false;

    /// <summary>
    /// Blocks overlapping request fetches; it is cleared in the fetch callback.
    /// </summary>
    private bool requestingBadgeUpdate = false;

    public Action OnCreditGrant { get; set; }

    public tk2dUIItem GiftButton;
    public tk2dUIItem InboxButton;
    public tk2dUIItem ComboSendReceiveButton;
    public tk2dUIItem FacebookButton;
    public UIBadge GiftBadge;
    public DooberEmitter CoinEmitter;
    public FlyupText FlyupTextPrefab;
    public bool HideGiftButtonUntilLoggedIn = false;

    /// <summary>
    /// if we have shown the Facebook Login dialog once in the lobby screen, dont show on return to lobby
    /// </summary>
    public static bool shownOnce = false;

    /// <summary>
    /// Fallback signup grant, replaced by the config's CreditGrantOnSignup whenever a
    /// FacebookConfig exists.
    /// </summary>
    double CreditGrant = 2500;

    /// <summary>
    /// Stays true when no FacebookConfig is found.
    /// </summary>
    private bool FacebookEnabled = true;

    private UILogic UI { get; set; }

    void Awake()
    {
        if (GiftBadge != null)
        {
            GiftBadge.Hide();
        }
    }

    // Use this for initialization
    protected virtual void Start()
    {
        var fbConfig = PlatformConstants.GetConfig<FacebookConfig>();

        if (fbConfig != null)
        {
            FacebookEnabled = fbConfig.Enabled;
        }

        // Returning here also skips every click subscription below, so these buttons stay hidden
        // and inert.
        if (!FacebookEnabled)
        {
            if (FacebookButton != null)
            {
                FacebookButton.gameObject.SetActive(false);
            }

            if (GiftButton != null)
            {
                GiftButton.gameObject.SetActive(false);
            }

            if (InboxButton != null)
            {
                InboxButton.gameObject.SetActive(false);
            }

            if (ComboSendReceiveButton != null)
            {
                ComboSendReceiveButton.gameObject.SetActive(false);
            }

            if (GiftBadge != null)
            {
                GiftBadge.gameObject.SetActive(false);
            }
            return;
        }

        UI = FindObjectOfType<UILogic>();

        //Keep the userobject up to date with our facebook-level data
        if (UserManager.Instance.User.IsFBUser && !TriedFBSync)
        {
            TriedFBSync = true;

            // If the SDK is not ready yet, the sync waits for the OnFBInitialized event; an
            // exception while starting it there is only logged.
            if (Facebook.Unity.FB.IsInitialized)
            {
                StartCoroutine(UserManager.Instance.TryFacebookPersistenceSync());
            }
            else
            {
                UserManager.Instance.OnFBInitialized += delegate
                {
                    try
                    {
                        StartCoroutine(UserManager.Instance.TryFacebookPersistenceSync());
                    }
                    catch
                    {
                        Debug.Log("FB didnt initialize while user was in the lobby");
                    }
                };
            }
        }

        if (GiftBadge != null)
        {
            GiftBadge.Hide();
            StartCoroutine(CheckUpdateBadge());
        }

        // TryShowFBLogin applies its own checks, so this call may still show nothing.
        if (!FB.IsLoggedIn)
        {
            TryShowFBLogin();
        }

        // The connect button is offered only while the SDK is initialized and the signup bonus has
        // not been granted; otherwise it is hidden.
        if (FB.IsInitialized && !UserManager.Instance.User.Resources.ContainsKey("FBLoginBonus"))
        {
            if (FacebookButton != null)
            {
                FacebookButton.gameObject.SetActive(true);
            }
        }
        else if (FacebookButton != null)
        {
            FacebookButton.gameObject.SetActive(false);
        }

        if (FB.IsInitialized && UserManager.Instance.User.IsFBUser)
        {
            // For linked users, a missing email permission triggers a new read-permission login.
            // When the permission is already granted, the local Facebook user is loaded if not yet
            // present.
            FacebookManager.Instance.CheckPermission("email", (permissionResult =>
            {
                if (permissionResult == FBPermissionResult.NotGranted)
				{
					Debug.Log("FB: Asking for email permission");
                    FB.LogInWithReadPermissions(new[] { "email" }, permissionEmailResult =>
                    {
						Debug.Log("FB: email permission result is " + permissionEmailResult.RawResult + " " + permissionEmailResult.Error);
                    });
                }
                else
                {
                    Debug.Log("Email permission is: " + permissionResult);

                    if (FacebookManager.Instance.LocalUser == null)
                    {
                        FacebookManager.Instance.LoadRemoteOrCachedUser((user =>
                        {
                            if (user != null)
                            {
                                Debug.Log("Logged in with email permissions for stats calls");
                            }
                        }));
                    }
                }
            }));
        }

        // Runs after the connect button's visibility is decided, so the gift button is hidden only
        // while the connect button is showing.
        if (HideGiftButtonUntilLoggedIn && FacebookButton != null && FacebookButton.gameObject.activeSelf && GiftButton != null)
        {
            GiftButton.gameObject.SetActive(false);
        }

        if (FacebookButton != null)
        {
            FacebookButton.OnClick += FacebookButton_OnClick;
        }

        if (GiftButton != null)
        {
            GiftButton.OnClick += GiftButton_OnClick;
        }

        if (InboxButton != null)
        {
            InboxButton.OnClick += InboxButton_OnClick;
        }

        if (ComboSendReceiveButton != null)
        {
            ComboSendReceiveButton.OnClick += ComboSendReceiveButton_OnClick;
        }
    }

    /// <summary>
    /// Refreshes the badge every 30 seconds until the badge object is gone, skipping the refresh
    /// while a gift dialog is open.
    /// </summary>
    protected IEnumerator CheckUpdateBadge()
    {
        while (true)
        {
            // The gameObject comparison uses Unity's overloaded null check, which also catches a
            // destroyed object.
            if (GiftBadge == null || GiftBadge.gameObject == null)
            {
                yield break;
            }

            var fbGiftDialog = FindObjectOfType<FBGiftDialog>();

            if (fbGiftDialog == null)
            {
                RequestBadgeUpdate();
            }

            yield return new WaitForSeconds(30);
        }
    }

    /// <summary>
    /// Does nothing when logged out or while a previous fetch is still pending.
    /// </summary>
    public void RequestBadgeUpdate()
    {
        if (FB.IsLoggedIn && !requestingBadgeUpdate)
        {
            requestingBadgeUpdate = true;

            FacebookManager.Instance.GetRequests((requests =>
            {
                requestingBadgeUpdate = false;

                // The badge counts one for an available rocket gift plus one per pending request:
                // a rocket gift and 3 requests gives 4. A null request list counts as none.
                var totalGifts = UserManager.Instance.CanGetGiftFromRocket() ? 1 : 0;

                if (requests != null)
                {
                    totalGifts += requests.Count;
                }

                if (GiftBadge != null && GiftBadge.gameObject != null && GiftBadge != null)
                {
                    GiftBadge.Show(totalGifts);
                }
            }), false);
        }
    }

    void OnApplicationPause(bool isPausing)
    {
        // Unity passes false on resume, so the badge is refreshed whenever the app returns to the
        // foreground.
        if(isPausing == false)
        {
            RequestBadgeUpdate();
        }
    }

    /// <summary>
    /// (STARTUP Method)
    /// Triggers Facebook Login if the following conditions are met:
    /// A) User is not currently logged in
    /// B) User is not a current FB user
    /// C) No sale is currently active
    /// D) The login dialog hasn't been shown yet
    /// </summary>
    public void TryShowFBLogin()
    {
        var user = UserManager.Instance.User;

        if (user.IsFBUser || FB.IsLoggedIn)
        {
            //No need to show if they already logged in/are an FB user.
            return;
        }
        else if (SaleManager.Instance.ActiveSale != null)
        {
            return;
        }

        if (shownOnce)
        {
            return;
        }

        ShowFacebookLoginDialog();

        // Set only after the dialog is queued. The earlier returns leave it false, so a later
        // lobby visit can still prompt.
        shownOnce = true;
    }

    void GiftButton_OnClick()
    {
        // The three gift buttons share this flow and differ only in the dialog page they open; the
        // combo button also passes false to Init. The logged badge count is zero when there is no
        // badge.
        var badgeCount = GiftBadge == null ? 0 : GiftBadge.Amount;

        StatsManager.Instance.LogEvent("giftUIClick", new Dictionary<string, object>
        {
            { "giftCount", badgeCount}
        });

        if (FB.IsLoggedIn)
        {
            var dialog = UI.DialogManager.CreateDialog<FBGiftDialog>("FacebookGiftDialog", "DialogPrefabs/");
            dialog.Init(OnGiftOpened, FBGiftDialog.Page.GIFTING);
            UI.DialogManager.Queue(dialog);
        }
        else
        {
            // When logged out, confirming this dialog opens the Facebook login prompt.
            UI.ShowGenericDialog("", "You need to be logged into Facebook to send and receive gifts.", ShowFacebookLoginDialog, allowCancel: true);
        }
    }

    void InboxButton_OnClick()
    {
        var badgeCount = GiftBadge == null ? 0 : GiftBadge.Amount;

        StatsManager.Instance.LogEvent("giftUIClick", new Dictionary<string, object>
        {
            { "giftCount", badgeCount}
        });

        if (FB.IsLoggedIn)
        {
            var dialog = UI.DialogManager.CreateDialog<FBGiftDialog>("FacebookGiftDialog", "DialogPrefabs/");
            dialog.Init(OnGiftOpened, FBGiftDialog.Page.INBOX);
            UI.DialogManager.Queue(dialog);
        }
        else
        {
            UI.ShowGenericDialog("", "You need to be logged into Facebook to send and receive gifts.", ShowFacebookLoginDialog, allowCancel: true);
        }
    }

    void ComboSendReceiveButton_OnClick()
    {
        var badgeCount = GiftBadge == null ? 0 : GiftBadge.Amount;

        StatsManager.Instance.LogEvent("giftUIClick", new Dictionary<string, object>
{
    { "giftCount", badgeCount}
});

        if (FB.IsLoggedIn)
        {
            var dialog = UI.DialogManager.CreateDialog<FBGiftDialog>("FacebookGiftDialog", "DialogPrefabs/");
            dialog.Init(OnGiftOpened, FBGiftDialog.Page.DEFAULT, false);
            UI.DialogManager.Queue(dialog);
        }
        else
        {
            UI.ShowGenericDialog("", "You need to be logged into Facebook to send and receive gifts.", ShowFacebookLoginDialog, allowCancel: true);
        }
    }

    /// <summary>
    /// Called back by the gift dialog with the count it reports as remaining. The badge shows that
    /// count at once, and a fresh fetch then replaces it.
    /// </summary>
    void OnGiftOpened(int remaining)
    {
        if (UI.CurrentSlotMachineUI != null)
        {
            UI.CurrentSlotMachineUI.UpdateCredits(UserManager.Instance.User.Credits, false);
        }

        if (GiftBadge == null || GiftBadge.gameObject == null)
        {
            return;
        }

        GiftBadge.Show(remaining);

        RequestBadgeUpdate();
    }

    void FacebookButton_OnClick()
    {
        StatsManager.Instance.LogEvent("FacebookAttemptAuth", new Dictionary<string, object>());
        ShowFacebookLoginDialog();
    }

    /// <summary>
    /// (CLICKPATH) Show Login Prompt. Logic for sending messages/getting bonus
    /// </summary>
    private void ShowFacebookLoginDialog()
    {
        // Each call creates a new prompt with its own OnLoginFacebook handler.
        var dialog = UI.DialogManager.CreateDialog<FBLoginPrompt>("FacebookLoginPrompt", "DialogPrefabs/");
        dialog.Init();
        UI.DialogManager.Queue(dialog);

        dialog.OnLoginFacebook += delegate
        {
            // An existing session skips the SDK login. Both paths then run the same steps: hide
            // the connect button, show the gift button, load the local Facebook user if absent,
            // refresh the badge and try the signup bonus.
            if (FB.IsLoggedIn)
            {
                StatsManager.Instance.LogEvent("FacebookAuthSuccess", new Dictionary<string, object>());

                if (FacebookButton != null)
                {
                    FacebookButton.gameObject.SetActive(false);
                }

                if (GiftButton != null)
                {
                    GiftButton.gameObject.SetActive(true);
                }

                if (FacebookManager.Instance.LocalUser == null)
                {
                    FacebookManager.Instance.LoadRemoteOrCachedUser(null);
                }

                RequestBadgeUpdate();
                TryGrantFacebookBonus();
            }
            else
            {
                // A failed or cancelled login only logs FacebookAuthFailed; the buttons stay as
                // they were.
                FB.LogInWithReadPermissions(new[]
                {
                    "user_friends",
                    "email"
                }, r =>
                {
                    if (FB.IsLoggedIn)
                    {
                        StatsManager.Instance.LogEvent("FacebookAuthSuccess", new Dictionary<string, object>());

                        if (FacebookButton != null)
                        {
                            FacebookButton.gameObject.SetActive(false);
                        }

                        if (GiftButton != null)
                        {
                            GiftButton.gameObject.SetActive(true);
                        }

                        if (FacebookManager.Instance.LocalUser == null)
                        {
                            FacebookManager.Instance.LoadRemoteOrCachedUser(null);
                        }

                        RequestBadgeUpdate();
                        TryGrantFacebookBonus();
                    }
                    else
                    {
                        StatsManager.Instance.LogEvent("FacebookAuthFailed", new Dictionary<string, object>());
                    }
                });
            }
        };
    }

    public void TryGrantFacebookBonus()
    {
        // A bonus resource count above zero means the bonus was already granted, so no second
        // grant is requested.
        if (UserManager.Instance.User.GetResource("FBLoginBonus").Count > 0)
        {
            return;
        }

        // This error callback and a null user in OnGetFacebookUser show the same sync error
        // dialog.
        TalvirioPersistence.GetOrCreateFacebookUser(OnGetFacebookUser, () =>
        {
            UI.ShowGenericDialog("", "There was an error synchronizing your progress. Please check your connection or try again later.", allowCancel: true);
        });
    }

    private void OnGetFacebookUser(IPersistence persistence, Engine.User facebookUser)
    {
        var currentUser = UserManager.Instance.User;

        if (facebookUser == null)
        {
            UI.ShowGenericDialog("", "There was an error synchronizing your progress. Please check your connection or try again later.", allowCancel: true);
            return;
        }
        else if (facebookUser.Exp < currentUser.Exp)
        {
            facebookUser.Exp = currentUser.Exp;
            facebookUser.CheckLevelUp(true);
        }

        RocketNetwork.Authenticate();

        // The tournament player is updated only when it is missing or has no Facebook id yet.
        if (currentUser.TournamentCollection.UserPlayer == null || string.IsNullOrEmpty(currentUser.TournamentCollection.UserPlayer.FacebookId))
        {
            PersistedLogicManager.Instance.TournamentManager.UpdatePlayer();
        }

        double creditGrant = CreditGrant;

        var fbConfig = PlatformConstants.GetConfig<FacebookConfig>();

        if(fbConfig != null)
        {
            creditGrant = fbConfig.CreditGrantOnSignup;
        }

        // Both TryGrantFacebookBonus and Start check this FBLoginBonus entry with count 1. As a
        // result the credits below are granted once, and the connect button stays hidden on later
        // starts.
        currentUser.Resources["FBLoginBonus"] = new Engine.Resource { Name = "FBLoginBonus", Count = 1 };
        currentUser.Credits += creditGrant;
        currentUser.IsFBUser = true;

        if (OnCreditGrant != null)
        {
            OnCreditGrant();
        }

        StatsManager.Instance.LogEvent("FBSyncCreditsGranted", new Dictionary<string, object>());

        SlotsAudioManager.Instance.Play((AudioClip)Resources.Load("Audio/CreditsRollUp"));

        if (CoinEmitter != null)
        {
            CoinEmitter.Emit(60, 3, Rect.MinMaxRect(-150, 100, -50, 40));
        }

        if (FlyupTextPrefab != null)
        {
            var flyup = Instantiate(FlyupTextPrefab, Vector3.zero, Quaternion.identity) as FlyupText;

            if (flyup != null)
            {
                flyup.Fire("+" + creditGrant + " Credits", new Vector3(240f, -164.8704f, 412f));
            }
        }

        UI.ShowGenericDialog("", "You've successfully connected! Enjoy your free credits! You can now exchange gifts and play on anything!", null, allowCancel: true);

        // The returned persistence is added before the save. Setting TriedFBSync keeps later lobby
        // starts from running the sync again.
        UserManager.Instance.AddPersistence(persistence);
        UserManager.Instance.Save(true);

        TriedFBSync = true;
    }
}
