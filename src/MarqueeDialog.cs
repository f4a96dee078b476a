/*
 * Runs a four-page dialog for linking a Marquee Rewards account. If an account is already linked,
 * Init shows it from the cached copy and refreshes it from the server; if not, Init shows the
 * intro page. From the login page, valid input sends a link request. A success stores the returned
 * account in MarqueeRewardsManager, fills the account page, grants the configured link credits and
 * refreshes the Rocket network. Errors, timeouts and unexpected response types all land on the
 * failure page.
 */
using UnityEngine;
using Talvirio.Api;
using Talvirio.Api.Responses;
using Talvirio.Api.Requests;

public class MarqueeDialog : DialogView
{
    public tk2dUIItem IntroPageOK;
    public tk2dUIItem LoginPageOK;
    public tk2dUIItem AccountPageOK;
    public tk2dUIItem FailPageOK;

    public tk2dUIItem IntroPageX;
    public tk2dUIItem LoginPageX;

    public tk2dUIItem AccountNumberClear;
    public tk2dUIItem BirthdayClear;

    public tk2dUITextInput AccountNumberInput;
    public tk2dUITextInput BirthdayInput;

    public GameObject IntroPage;
    public GameObject LoginPage;
    public GameObject AccountPage;
    public GameObject FailPage;
    public GameObject Loading;

    public tk2dTextMesh AccountNumber;
    public tk2dTextMesh TierLevel;
    public tk2dTextMesh TierPoints;
    public tk2dTextMesh MarqueeComps;
    public tk2dTextMesh MembershipStart;
    public tk2dTextMesh InvalidEntryText;

    public tk2dTextMesh FailPageTitle;
    public tk2dTextMesh FailPageText;

    /// <summary>
    /// The account and fail page OK buttons close the dialog directly, while the login X also
    /// records an analytics event.
    /// </summary>
    void Start()
    {
        IntroPageOK.OnClick += IntroPageOK_OnClick;
        LoginPageOK.OnClick += LoginPageOK_OnClick;
        AccountPageOK.OnClick += Close;
        FailPageOK.OnClick += Close;

        IntroPageX.OnClick += IntroPageX_OnClick;
        LoginPageX.OnClick += CloseAndRecord;

        AccountNumberClear.OnClick += AccountNumberClear_OnClick;
        BirthdayClear.OnClick += BirthdayClear_OnClick;
    }

    /// <summary>
    /// The loading indicator and the invalid-entry hint are both turned off before the starting
    /// page is chosen.
    /// </summary>
    public void Init()
    {
        StopLoading();

        if (InvalidEntryText != null)
            InvalidEntryText.gameObject.SetActive(false);

        if (MarqueeRewardsManager.Instance.IsLinked())
        {
            ShowPage(AccountPage);
            PopulateAccountInfo();
            UpdateAccountInBackground();
        }
        else
        {
            ShowPage(IntroPage);
        }

        // The view event and the user flag are recorded on every Init, whichever page opens.
        StatsManager.Instance.QuickEvent("MarqueeDialogView");
        UserManager.Instance.User.SetFlag("MarqueeDialog");
    }

    private void IntroPageOK_OnClick()
    {
        ShowPage(LoginPage);
    }

    private void LoginPageOK_OnClick()
    {
        if (IsValid())
        {
            // Hiding the OK button leaves no way to send a second request while this one runs.
            LoginPageOK.gameObject.SetActive(false);
            if (InvalidEntryText != null)
                InvalidEntryText.gameObject.SetActive(false);
            StartLoading();
            AttemptToLink();
        }
        else
        {
            // let the user know that they need to put in valid numbers in those fields cause they don't have no sense
            if (InvalidEntryText != null)
                InvalidEntryText.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// The birthday text must parse as a long and be exactly 8 characters long, and the account
    /// number must not be empty. For example, "01021990" passes, "1/2/1990" fails to parse and
    /// "0102199" fails the length check.
    /// </summary>
    private bool IsValid()
    {
        long birthdayNumber;
        bool birthdayIsNumber = long.TryParse(BirthdayInput.Text, out birthdayNumber);

        return birthdayIsNumber && AccountNumberInput.Text.Length > 0 && BirthdayInput.Text.Length == 8;
    }

    private void AttemptToLink()
    {
        var request = new LinkMarqueeRewardsRequest()
        {
            PlayerId = AccountNumberInput.Text.Trim(),
            Birthday = BirthdayInput.Text.Trim()
        };

        var handler = new TalvirioHandler(
            response =>
            {
                // The type check must come before the cast in SaveAccountInfo. The account must be
                // stored before PopulateAccountInfo reads it back from the manager.
                if (!VerifyResponse(response))
                    return;

                StopLoading();
				ShowPage(AccountPage);
                SaveAccountInfo((MarqueeRewardsResponse)response);
                PopulateAccountInfo();
                // Credits are granted only on this link path, never on the background refresh.
                GrantRewardCredits();
                StatsManager.Instance.QuickEvent("MarqueeLinkSuccess");
                
                // refresh Rocket so the link status is sent along with subsequent requests
                Talvirio.RocketNetwork.Refresh();
            },
            OnError,
            OnTimeout);

        TalvirioCore.Api.LinkMarqueeRewards(request, handler);
    }

    private void PopulateAccountInfo()
    {
        // Reads from the manager, so the account has to be stored first, as both success handlers
        // do through SaveAccountInfo.
        MarqueeRewardsAccount account = MarqueeRewardsManager.Instance.LinkedAccount;

        if (account == null)
        {
            Debug.LogError("Attempted to populate Marquee Rewards with no account");
            return;
        }

        SetText(AccountNumber, account.PlayerId);
        SetText(TierLevel, account.Level);
        SetText(TierPoints, account.PointsBalance.ToString("N0"));
        // Comps are held in cents: 1250 becomes 12.50 and is shown in the current culture's
        // currency format.
        SetText(MarqueeComps, (account.CompsBalance / 100m).ToString("C"));
        SetText(MembershipStart, FormatDate(account.EffectiveDate));
    }

    private void SaveAccountInfo(MarqueeRewardsResponse response)
    {
        var account = new MarqueeRewardsAccount()
        {
            PlayerId = response.PlayerId,
            Level = response.Level,
            PointsBalance = response.TierPointsBalance,
            CompsBalance = response.CompsBalance,
            EffectiveDate = response.EffectiveDate,
            ExpirationDate = response.ExpirationDate
        };

        MarqueeRewardsManager.Instance.LinkedAccount = account;
    }

    private void UpdateAccountInBackground()
    {
        // Assumes a linked account exists; Init calls this only after IsLinked returns true.
        string playerId = MarqueeRewardsManager.Instance.LinkedAccount.PlayerId;

        var handler = new TalvirioHandler(
            response =>
            {
                // A failed refresh goes through the same OnError and OnTimeout, so it replaces the
                // account page with the failure page.
                if (!VerifyResponse(response))
                    return;

                SaveAccountInfo((MarqueeRewardsResponse)response);
                PopulateAccountInfo();
            },
            OnError,
            OnTimeout);

        TalvirioCore.Api.GetMarqueeRewards(playerId, handler);
    }

    /// <summary>
    /// Commit rebuilds the text mesh right away so the new value shows.
    /// </summary>
    private void SetText(tk2dTextMesh field, string text)
    {
        field.text = text;
        field.Commit();
    }

    private string FormatDate(System.DateTime dateTime)
    {
        return dateTime.ToString("MM/dd/yyyy");
    }

    /// <summary>
    /// All pages are hidden first, so when one of the four is passed it is the only one left
    /// active.
    /// </summary>
    private void ShowPage(GameObject page)
    {
        IntroPage.gameObject.SetActive(false);
        LoginPage.gameObject.SetActive(false);
        AccountPage.gameObject.SetActive(false);
        FailPage.gameObject.SetActive(false);

        page.gameObject.SetActive(true);
    }

    private void StartLoading()
    {
        if (Loading != null)
            Loading.gameObject.SetActive(true);
    }

    private void StopLoading()
    {
        if (Loading != null)
            Loading.gameObject.SetActive(false);
    }

    /// <summary>
    /// Any other response type is logged, shown as an unexpected failure and rejected. This keeps
    /// the casts in both success handlers valid.
    /// </summary>
    private bool VerifyResponse(ITalvirioResponse response)
    {
        if (response is MarqueeRewardsResponse)
            return true;

        Debug.LogError("Unrecognized Marquee Rewards response: " + response.GetType());
        DisplayUnexpectedFailure();
        return false;
    }

    private void OnError(ErrorResponse error)
    {
        // Codes of 500 and above count as server faults. Anything lower, such as 404, is shown as
        // bad account details.
        if (error.Code >= 500) // server-side error
            DisplayUnexpectedFailure();
        else // user error
            DisplayUserFailure();
    }

    private void OnTimeout(ErrorResponse error)
    {
        DisplayUnexpectedFailure();
    }

    private void DisplayUserFailure()
    {
        StatsManager.Instance.QuickEvent("MarqueeLinkFailure");
        DisplayFailureDialog("Invalid Account", "The account details supplied were invalid");
    }

    private void DisplayUnexpectedFailure()
    {
        StatsManager.Instance.QuickEvent("MarqueeLinkFailure");
        DisplayFailureDialog("Oops!", "Something went wrong. Please try again later.");
    }

    /// <summary>
    /// A null title or text hides that text object instead of setting it. The intro close path
    /// passes null text so only a title shows.
    /// </summary>
    private void DisplayFailureDialog(string title, string text)
    {
        StopLoading();
        ShowPage(FailPage);

        if (title != null)
            FailPageTitle.text = title;
        else
            FailPageTitle.gameObject.SetActive(false);
        
        if (text != null)
            FailPageText.text = text;
        else
            FailPageText.gameObject.SetActive(false);
    }

    private void GrantRewardCredits()
    {
        // Without a config, nothing is granted, shown or played.
        var config = PlatformConstants.GetConfig<MarqueeRewardsConfig>();
        if (config != null)
        {
            UserManager.Instance.TrackInflow("marquee_register", config.LinkReward);
            UserManager.Instance.User.Credits += config.LinkReward;
            UserManager.Instance.Save(true);

            // bottom overlay
            UILogic ui = FindObjectOfType<UILogic>();
            // The slot machine credit display jumps straight to the new total; it is skipped when
            // no slot UI is found.
            if (ui != null && ui.CurrentSlotMachineUI != null)
            {
                ui.CurrentSlotMachineUI.UpdateCredits(UserManager.Instance.User.Credits, instant: true);
            }

            // lobby
            LobbyOrthoLogic lobby = FindObjectOfType<LobbyOrthoLogic>();
            // In the lobby a coin animation is spawned at the emitter's position.
            if (lobby != null && lobby.DailyBonusAnimationPrefab != null && lobby.DailyBonusCoinEmitter != null)
            {
                Instantiate(lobby.DailyBonusAnimationPrefab,   lobby.DailyBonusCoinEmitter.transform.position,   Quaternion.identity);
            }

            SlotsAudioManager.Instance.Play(Resources.Load("Audio/CreditsRollUp") as AudioClip);
        }
    }

    private void IntroPageX_OnClick()
    {
        // An unlinked user is sent to the failure page with a settings hint, whose OK button then
        // closes the dialog.
        if (!MarqueeRewardsManager.Instance.IsLinked())
        {
            StatsManager.Instance.QuickEvent("MarqueeDialogInfoClose");
            DisplayFailureDialog("You can find or link your account\ninfo in the settings menu.", null);
        }
        else
        {
            CloseAndRecord();
        }
    }

    private void AccountNumberClear_OnClick()
    {
        ClearTextInput(AccountNumberInput);
    }

    private void BirthdayClear_OnClick()
    {
        ClearTextInput(BirthdayInput);
    }

    private void ClearTextInput(tk2dUITextInput input)
    {
        input.Text = string.Empty;
        input.SetFocus(false);
    }

    /// <summary>
    /// The close event is recorded before the dialog closes.
    /// </summary>
    private void CloseAndRecord()
    {
        StatsManager.Instance.QuickEvent("MarqueeDialogAccountClose");
        Close();
    }
}
