/*
 * Runs the lobby scene of machine cards. At Start it picks the card order, wires buttons, queues
 * any pending dialogs and builds the card page. It then starts the music and coroutines that
 * refresh the challenge and daily-bonus displays every second. The page is scrolled by tweening
 * PageContainer one PageUnitWidth at a time, and once the page is built, Update tracks the nearest
 * column so the page can toggle visible cards. The daily bonus is either collected directly
 * through UILogic or spun on a lazily created wheel driven by LobbyDailyBonusWheelMachine, and
 * CanCollectDailyBonus picks between them by the configured bonus type. Filter tabs repopulate the
 * shared Page and resize ScrollArea, and most input handlers first restart or reset the MusicFader
 * idle fade.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Engine.Machine;
using Engine;
using System.Collections;
using Holoville.HOTween;
using Wellezo.Economy;
using Object = UnityEngine.Object;

/// <summary>
/// Page scrolling, the daily bonus display and the music fade all depend on state that Start sets
/// up, so handlers assume Start has already run.
/// </summary>
public class LobbyOrthoLogic : LobbyBaseBehaviour {
    /// <summary>
    /// Enables or disables the daily bonus bounceing implemented in UILogic. Do not use for large lobby.
    /// </summary>
    public bool EnableDailyBonusBounce = true;

    /// <summary>
    /// Hidden when the LargeLobbyCarousel experiment is 0; otherwise the card page is shifted right
    /// so the cards clear the carousel.
    /// </summary>
    public LobbyCarousel Carousel;
    /// <summary>
    /// When set, its world x feeds the carousel shift formula in Start; without it a fixed shift of
    /// 11.5 is used.
    /// </summary>
    public Transform CenterLeftAnchor;

    public tk2dUIItem NextPageButton;
    public tk2dUIItem PrevPageButton;
    public tk2dUIItem DailyBonusButton;
    public tk2dUIItem MenuButton;
    public tk2dUIItem MenuButtonSM;
    public tk2dUIItem ChallengeButton;
    public tk2dUIItem OfferWallButton;
    public DooberEmitter DailyBonusCoinEmitter;
    public GameObject DailyBonusAnimationPrefab;
    public FlyupText FlyupTextPrefab;

    public LobbyPage LobbyPagePrefab;
    public Transform PageContainer;
    /// <summary>
    /// Local x at which the page is placed inside PageContainer, and part of
    /// ScrollArea.ContentLength; ShowPromoImage adds 12 to make room for a promo card.
    /// </summary>
    public float PageOffset;
    public tk2dUIScrollableArea ScrollArea;
    public CreditView CreditView;
    public LevelView LevelView;
    public LobbyWheel LobbyWheelPrefab;
    public Transform WheelContainer;
    /// <summary>
    /// Created on the first non-coin daily bonus collection and reused afterwards, shown and hidden
    /// rather than destroyed.
    /// </summary>
    private LobbyWheel WheelInstance { get; set; }
    /// <summary>
    /// Built in Start after BuildPages; CanCollectDailyBonus relies on it whenever the daily bonus
    /// type is not "CollectCoin".
    /// </summary>
    private LobbyDailyBonusWheelMachine WheelMachine { get; set; }

    public GameObject UIContainer;
    public tk2dTextMesh DailyBonusText;
    /// <summary>
    /// When true, the cooldown timer shows a third two-digit field computed from milliseconds.
    /// </summary>
    public bool ShowTimerThirds;
    public tk2dSprite DailyBonusImage;
    public tk2dSlicedSprite DailyBonusButtonSprite;
    public tk2dSprite DailyTitleSprite;
    public GameObject DailyBonusTimerSprite;
    public tk2dUIItem RateAppPostBonusUI;
    public GameObject DailyBonusEventRoot = null;
    public tk2dSprite DailyBonusEventIcon = null;
    public tk2dSprite DailyBonusEventDescription = null;
    public tk2dTextMesh ChallengeCountdownText = null;
    public tk2dTextMesh DailyChallengeCompletedText = null;
    public tk2dTextMesh DailyChallengeEndStartText = null;
    public AudioClip Music;
    /// <summary>
    /// Position of the bonus image's parent before the bounce starts, put back when the bounce is
    /// killed so the relative tweens do not leave it offset.
    /// </summary>
    private Vector3 DailyBonusBounceStartingPosition;

    public GameObject DailyBonusVFX;
    public GameObject BackgroundShimmerVFX;
    public GameObject GiftingVFX;
    public GameObject VIPVFX;

    public MusicIdleFade MusicFader;
    private AudioSource BackgroundMusic { get; set; }
    private List<LobbyItem> Layout { get; set; }
    /// <summary>
    /// True while a page-step tween runs; the prev and next handlers ignore clicks until OnComplete
    /// clears it.
    /// </summary>
    private bool AnimatingPage { get; set; }
    /// <summary>
    /// World width of one page step, from the tk2d native width divided by the camera's
    /// orthographic size; used for paging and shimmer spacing.
    /// </summary>
    protected float PageUnitWidth { get; set; }
    protected tk2dCamera TK2DCamera { get; set; }
    protected UILogic UI { get; set; }
    /// <summary>
    /// Null means no bounce is running; UpdateDailyBonusButtonState uses this to create the loop
    /// only once and to kill it on cooldown.
    /// </summary>
    private Sequence DailyBonusBounce { get; set; }
    /// <summary>
    /// Incremented once per UpdateLobbyVFX call, so with the one-second repeat it counts seconds
    /// since the first effect tick.
    /// </summary>
    private int VFXTick { get; set; }
    /// <summary>
    /// Pool of six shimmer instances cycled by UpdateLobbyVFX; stays null when BackgroundShimmerVFX
    /// is unset, and in that case the repeating call is never scheduled.
    /// </summary>
    private GameObject[] VFXShimmerPool { get; set; }
    private UserModNotif ModNotif { get; set; }
    private tk2dTextMesh RateAppTimerText { get; set; }

    public tk2dUIItem LobbyTab_All;
    public tk2dUIItem LobbyTab_Classic;
    public tk2dUIItem LobbyTab_Video;
    public tk2dUIItem LobbyTab_Favorites;

    /// <summary>
    /// Snapshot taken from UserManager each time BuildPages runs.
    /// </summary>
    public string CurrentFavoriteMachinesString;

    protected LobbyPage Page;

    public override tk2dUIScrollableArea BaseScrollArea { get { return ScrollArea; } }
    /// <summary>
    /// Column nearest the restored lobby position, set at the end of Start.
    /// </summary>
    private int CurrentColumn { get; set; }
    /// <summary>
    /// Set by WaitForPageBuild a few frames after BuildPages; Update skips column tracking until
    /// then.
    /// </summary>
    private bool PageBuilt;

    /// <summary>
    /// Shuffles the config layout, records its item names on the user in the new order and returns
    /// the layout. The return value of Shuffle is not used, so the method returns the ConfigManager
    /// list object itself, in whatever order Shuffle leaves it. The user field is only assigned
    /// here, not saved.
    /// </summary>
    private List<LobbyItem> GetNewRandomLobbyItemNames()
    {
        List<string> randomNames = new List<string>();
        var layout = ConfigManager.Instance.LobbyLayout;
        layout.Shuffle(new System.Random());

        //Take the new randomized layout and write elements to user
        foreach( var item in layout )
        {
            randomNames.Add(item.Name);
        }
        // Stored names let later sessions restore the same order through GetPersistedLobbyItems.
        UserManager.Instance.User.RandomizedPersistedLobbyOrdering = randomNames;
        return layout;
    }

    /// <summary>
    /// Rebuilds the layout in the stored name order by looking each name up in the current config.
    /// Start calls this only when every config item's name appears in the stored list and both
    /// lists have the same length.
    /// </summary>
    private List<LobbyItem> GetPersistedLobbyItems()
    {
        // We've already persisted randomized lobby slot ordering,
        // so let's go with configmanager layout but match the CFDI string
        List<LobbyItem> persistedLayout = new List<LobbyItem>();
        User user = UserManager.Instance.User;
        List<String> randomListString = user.RandomizedPersistedLobbyOrdering;
        List<LobbyItem> currentLayout = ConfigManager.Instance.LobbyLayout;
        
        foreach (var name in randomListString)
        {
            // FirstOrDefault yields null for a stored name that has no config item, and that null
            // is added as it is.
            LobbyItem newItem = currentLayout.FirstOrDefault(s => s.Name == name);
            persistedLayout.Add(newItem);
        }

        return persistedLayout;
    }

    /// <summary>
    /// Does the lobby setup in a fixed order: layout choice, dialogs, jackpot logic, page build,
    /// wheel machine, music, views and buttons, carousel shift, effects, event dialogs, timers, and
    /// last the scroll position restore. BuildPages must come before the carousel Shift and the
    /// position restore, because both use Page.
    /// </summary>
    public override void Start() {
        base.Start();

        UI = FindObjectOfType<UILogic>();
        // The shuffled order applies when ShuffleLobbyOrder is above 1 or BigHitLobbyMaster is 1;
        // otherwise the config order is used as it is.
        if (UserManager.Instance.GetExperiment("ShuffleLobbyOrder") > 1 || UserManager.Instance.GetExperiment("BigHitLobbyMaster") == 1) //Consider it to be 8/9 for shuffle order
        {
            User user = UserManager.Instance.User;
            //Do we have a prior list?
            if (user.RandomizedPersistedLobbyOrdering != null)
            {
                //Let's match that list?
                List<string> persistedRandomizedLobbyList = user.RandomizedPersistedLobbyOrdering;
                var currentLayout = ConfigManager.Instance.LobbyLayout;
                //do we have elements in that list that don't exist in our current config?
                bool elemNotInPrevList = currentLayout.Any(s => !persistedRandomizedLobbyList.Contains(s.Name));

                //Are we missing anything from our current layout?
                if ( elemNotInPrevList || currentLayout.Count != persistedRandomizedLobbyList.Count ) //Our list has somehow changed since last time
                {
                    //New List!
                    Layout = GetNewRandomLobbyItemNames();
                } else { //List is consistent. Load.
                    Layout = GetPersistedLobbyItems();
                }
            } else { // New User, First Login; Let's randomize everything and persist it.
                Layout = GetNewRandomLobbyItemNames();
            }
        } else { //Lets use the default
             Layout = ConfigManager.Instance.LobbyLayout;
        }

        if( UI != null )
        {
            // The modal background is hidden only when no dialog is open, so a dialog that is
            // already queued keeps its backdrop.
            if (UI.DialogManager.GetCurrentDialogs().Count == 0)
                UI.HideModalBG();
            // Created once and kept hidden; ShowUserMod fills in its text and queues it later.
            ModNotif = UI.DialogManager.CreateDialog<UserModNotif>("UserModNotif");
            if (ModNotif != null)
            {
                // Hacking this so it shows up on top of keep playing dialogs without conflicting with other stuff.
                ModNotif.CloseOnReload = true;
                ModNotif.gameObject.SetActive(false);
                ModNotif.transform.localPosition = new Vector3(0, 0, -388.2f);
            }
        }

        TK2DCamera = Camera.main.GetComponent<tk2dCamera>();
        // Example: a native width of 960 and an orthographic size of 20 give a page step of 48
        // units.
        PageUnitWidth = TK2DCamera.nativeResolutionWidth / TK2DCamera.CameraSettings.orthographicSize;
        InitProgressives();

        // Shown at most once per session: the session flag is set before queueing, so later lobby
        // loads skip it.
        if (UserManager.Instance.GetExperiment("XPromoLobbyDialog") != 0 &&
            UserManager.Instance.SeenPromoDialogInSession == false)
        {
            CrossPromotion promo = CrossPromotionManager.GetCrossPromotion();
            if (promo != null && promo.Placements.ContainsKey(CrossPromotion.Placement.LobbyDialog))
            {
                UserManager.Instance.SeenPromoDialogInSession = true;
                var xpromoDialog = UI.DialogManager.CreateDialog<CrossPromoDialog>("XPromoDialog");
                xpromoDialog.Init(CrossPromotion.Placement.LobbyDialog);
                UI.DialogManager.Queue(xpromoDialog);
            }
        }
        // Builds the page before the wheel machine, the carousel shift and the position restore
        // below, all of which assume Page exists.
        BuildPages();
        WheelMachine = new LobbyDailyBonusWheelMachine(GameConfig.Instance.WheelRewards, GameConfig.Instance.WheelRewardPayouts, null, UserManager.Instance.User);

        if (Music != null)
        {
            BackgroundMusic = SlotsAudioManager.Instance.Loop(Music, 1, 0, 5);
            // Loop may return no source, and the volume setup below is then skipped.
            if (BackgroundMusic)
            {
                BackgroundMusic.outputAudioMixerGroup = SlotsAudioManager.Instance.GetMixerGroup( "Music" );

                // we need to guard against user pressing the collect button before it is loaded, which automatically unmutes the music again
                if (UserManager.Instance.User.MuteMusic)
                {
                    BackgroundMusic.volume = 0f;
                }
                else if (StartLoadingMusic.HasLoadingMusic)
                {
                    BackgroundMusic.volume = 0f;
                    HOTween.To(BackgroundMusic, 2f, new TweenParms().Prop("volume", 1));
                }
            }

            // The fader is set up only when there is lobby music; it also takes the persisted
            // ambient source so both fade together.
            if (MusicFader != null)
            {
                MusicFader.Init(BackgroundMusic);
                if (PersistedLogicManager.Instance.AmbientMusicSource != null)
                {
                    MusicFader.AddMusicToFade(PersistedLogicManager.Instance.AmbientMusicSource);
                }
            }
        }

        double expMultiplier = UserManager.Instance.GetExpMultiplier("None");
        // The badge is shown only for multipliers above 1; the loaded prefab variable is reused to
        // hold the instance parented under LevelView's "XPAttach" child.
        if (expMultiplier > 1)
        {
			GameObject expBadgePrefab = Resources.Load<GameObject>("DialogPrefabs/ExpBadge");
			if (expBadgePrefab != null)
			{
	            expBadgePrefab = Util.InstantiateOnParent(expBadgePrefab, LevelView.transform.Find("XPAttach"));
	            ExpBadge component = expBadgePrefab.GetComponent<ExpBadge>();
	            component.Init(expMultiplier);
			}
        }

        if (CreditView != null)
        {
            CreditView.ListenForChanges(UserManager.Instance.User);
        }

        if (LevelView != null)
        {
            LevelView.ListenForChanges(UserManager.Instance.User);
        }

        if (DailyBonusButton != null)
        {
            DailyBonusButton.OnClick += BonusButton_OnClick;
        }

        if (NextPageButton != null)
        {
            NextPageButton.OnClick += NextPageButton_OnClick;
        }

        if (PrevPageButton != null)
        {
            PrevPageButton.OnClick += PrevPageButton_OnClick;
        }

        if (MenuButton != null) {
            MenuButton.OnClick += OnMenuButtonClick;
        }

        if (MenuButtonSM != null) {
            MenuButtonSM.OnClick += OnMenuButtonClick;
        }

        // Applies only when both variants exist: PiggyBank experiment 1 shows the SM button, and
        // any other value shows the regular one.
        if (MenuButton != null && MenuButtonSM != null) {
            if (UserManager.Instance.GetExperiment("PiggyBank") == 1) {
                MenuButton.gameObject.SetActive(false);
                MenuButtonSM.gameObject.SetActive(true);
            } else {
                MenuButton.gameObject.SetActive(true);
                MenuButtonSM.gameObject.SetActive(false);
            }
        }

        if (ChallengeButton != null) {
            ChallengeButton.OnClick += OnChallengeButtonClick;
        }

        // Experiment value 0 hides the carousel; any other value keeps it and shifts the page
        // right.
        if (Carousel != null) {
            if (UserManager.Instance.GetExperiment("LargeLobbyCarousel") == 0) {
                Carousel.gameObject.SetActive(false);
            } else if (CenterLeftAnchor != null) {
                var page_width = 38;
                var card_pad = 2;
                // Worked example: an anchor at x -30 gives an offset of (270 - 240) / 80 = 0.375
                // and a local value of 38 + 2 * 0.375 = 38.75, so the page shifts by -30 + 38.75 =
                // 8.75.
                var card_orthocenter_offset = (-CenterLeftAnchor.position.x * 9 - 240) / 80;
                var local = page_width + card_pad * card_orthocenter_offset;
                Shift(CenterLeftAnchor.position.x + local);
               
            } else {
                Shift(11.5f); // quarter card
            }
        }

        if (OfferWallButton != null) {
            OfferWallButton.gameObject.SetActive(false);
        }


        // The rate-app widget is wired only when a RateAppConfig exists; its "Text" child becomes
        // the timer label that UpdateDailyBonusButtonState fills during cooldown.
        if (RateAppPostBonusUI != null && PlatformConstants.GetConfig<RateAppConfig>() != null)
        {
            Transform textTransform = RateAppPostBonusUI.transform.Find("Text");
            if (textTransform != null)
            {
                RateAppTimerText = textTransform.GetComponent<tk2dTextMesh>();
            }

            RateAppPostBonusUI.OnClick += () => UI.DialogManager.CreateAndQueueDialog<RateAppDialogV2>("RateAppDialog_Step1");
        }

        if (BackgroundShimmerVFX != null) {
            // Six inactive copies are created up front; UpdateLobbyVFX then toggles them every
            // second, starting one second from now.
            VFXShimmerPool = new GameObject[6];
            for (int i = 0; i < VFXShimmerPool.Length; i++) {
                var vfx = Instantiate(BackgroundShimmerVFX) as GameObject;
                vfx.SetActive(false);
                VFXShimmerPool[i] = vfx;
            }

            InvokeRepeating("UpdateLobbyVFX", 1f, 1f);
        }

        // Requests the tournament player only when the manager is neither ready nor already
        // initializing, so a second request is not made.
        if (!PersistedLogicManager.Instance.TournamentManager.Ready && !PersistedLogicManager.Instance.TournamentManager.InializingUser)
        {
            PersistedLogicManager.Instance.TournamentManager.GetPlayer();
        }

        // Promotion Events, potentially multiple of them
        List<PromotionEvent> promotionEvents = GameEventManager.Instance.ActivePromotionEvents();
        if (promotionEvents != null && promotionEvents.Count > 0)
        {
            // Only the first active promotion is considered here.
            PromotionEvent currentPromotion = promotionEvents[0];
            Dictionary<string, DateTime> userDates = UserManager.Instance.User.Dates;

            // The dialog is shown if the seen key is absent or at least 4 hours old, so one seen
            // 3.5 hours ago is skipped. The seen time is written by LoadGameEventDialog, and only
            // after the image loads.
            string seenKey = currentPromotion.GetDialogSeenKey();
            //A big hit should always be shown
            if (!userDates.ContainsKey(seenKey) || (DateTime.Now - userDates[seenKey]).TotalHours >= 4)
            {
                UnityRunner.Instance.StartCoroutine(LoadGameEventDialog(currentPromotion));
            }
        }

        SweepstakesEvent sweepstakesEvent = SweepstakesMananger.Instance.GetActiveSweepstakesOrNull();
        if (sweepstakesEvent != null && SweepstakesMananger.Instance.ShouldShowIntoDialog())
        {
            UI.ShowSweepstakesDialog("LobbyLoad");
        }

        // Big Hit, right only 1
        if (GameEventManager.Instance.ActiveEvent != null)
        {
            // The single active game event uses the same 4-hour rule and the same key scheme as
            // promotions.
            GameEvent currentEvent = GameEventManager.Instance.ActiveEvent;
            Dictionary<string, DateTime> userDates = UserManager.Instance.User.Dates;

            string seenKey = currentEvent.GetDialogSeenKey();
            //A big hit should always be shown
            if (!userDates.ContainsKey(seenKey) || (DateTime.Now - userDates[seenKey]).TotalHours >= 4)
            {
                UnityRunner.Instance.StartCoroutine(LoadGameEventDialog(currentEvent));
            }
        }

        IncentiveManager.Instance.FlushAndCreateEventStartIncentive();
		IncentiveManager.Instance.FlushAndCreateSweepstakesIncentives();

        // Initial visibility: under ChallengesV2UI 1 the manager decides; otherwise the button
        // shows only while a challenge is active. UpdateChallengeTimer repeats this check every
        // second.
        if (ChallengeButton != null) {
            if (UserManager.Instance.GetExperiment("ChallengesV2UI") == 1) {
                if (ChallengeManager.Instance.CanShowChallengeButton()) {
                    ChallengeButton.gameObject.SetActive(true);
                } else {
                    ChallengeButton.gameObject.SetActive(false);
                }
            } else {
                ChallengeButton.gameObject.SetActive(ChallengeManager.Instance.ActiveChallenge != null);
            }

            StartCoroutine(UpdateChallengeTimer());
        }


        // Refreshes the bonus button every second until the bonus can be collected.
        StartCoroutine(UpdateDailyBonusTimer());

        PostStart();

        if (Page != null)
        {
            // Restores the scroll position that OnCardClick saved when leaving for a machine, and
            // picks the nearest column from it.
            PageContainer.position = new Vector3((float)UserManager.Instance.User.LastLobbyPosition, PageContainer.position.y, PageContainer.position.z);
            CurrentColumn = Page.GetNearestColumn(PageContainer.position.x);
        } else {
            CurrentColumn = 0;
        }
		SlotsAudioManager.Instance.UnsetOverrideMixer();
        PersistedLogicManager.Instance.SetAmbienceMusicOutputGroup();

        StatsManager.Instance.AppendGeneralHeartbeatStatsData("PlayerView", "Lobby");

        // The marquee dialog is shown only when the feature is on, the account is not linked, the
        // level meets ShowAtLevel and the user lacks the "MarqueeDialog" flag.
        if (MarqueeRewardsManager.Instance.IsFeatureEnabled() && !MarqueeRewardsManager.Instance.IsLinked()) {
            var marqueeConfig = PlatformConstants.GetConfig<MarqueeRewardsConfig>();
            if (marqueeConfig != null && UserManager.Instance.User.Level.LevelNum >= marqueeConfig.ShowAtLevel && !UserManager.Instance.User.HasFlag("MarqueeDialog")) {
                MarqueeDialog marqueeDialog = UI.DialogManager.CreateDialog<MarqueeDialog>("MarqueeDialog");

                if (marqueeDialog != null) {
                    marqueeDialog.Init();
                    UI.DialogManager.Queue(marqueeDialog);
                }

            }
        }

        // CRM interventions fire unless DisableCRMIntervention is nonzero, and only for an
        // intervention whose type is not None.
        if (UserManager.Instance.GetExperiment("DisableCRMIntervention") == 0)
        {
            Intervention intervention = ConfigManager.Instance.GetActiveIntervention();
            if ((intervention != null) && (intervention.Type != InterventionType.None))
            {
                intervention.Fire(UI);
            }
        }

    }

    /// <summary>
    /// Escape is handled only when no dialog blocks input.
    /// </summary>
    public override void Update() {
        if (Input.GetKeyDown(KeyCode.Escape) && !UI.HasDialogBlock()) {
            // When CurrentLobby is -1, Escape sets it to 1 and reloads the LobbyLoader scene
            // instead of offering to quit.
            if (UserManager.Instance.User.CurrentLobby == -1)
            {
                //Full Large Lobby Mode
                UserManager.Instance.User.CurrentLobby = 1;
                Application.LoadLevel("LobbyLoader");
            }
            else
            {
                //Normal Mode
                GenericDialog dialog = UI.DialogManager.CreateDialog<GenericDialog>("GenericDialog");
                dialog.Init("Quit Game", "Are you sure?", Application.Quit, true, true);
                UI.DialogManager.Queue(dialog);
            }
        }
        if( PageBuilt ) {
            var page_transform = PageContainer.gameObject.GetComponent<Transform>();
            // Reads the container's local x. When the nearest column differs from
            // Page.PreviousFocusedColumn, the page toggles its visible cards and the music fade-in
            // restarts.
            var new_column = Page.GetNearestColumn(page_transform.localPosition.x);
            if (new_column != Page.PreviousFocusedColumn)
            {
                Page.ToggleVisibleCards(new_column);

                if (MusicFader != null)
                {
                    MusicFader.StartFadeInCurrentMusic(4.0f);
                }
            }
        }
    }

    /// <summary>
    /// Used by the menu's sound-settings event and by StartMusic: volume is 0 when MuteMusic is set
    /// and 1 otherwise.
    /// </summary>
    public void OnMusicToggled() {
        if (BackgroundMusic != null)
            BackgroundMusic.volume = UserManager.Instance.User.MuteMusic ? 0 : 1;
    }

    private void OnMenuButtonClick() {
        if (MusicFader != null)
        {
            MusicFader.StartFadeInCurrentMusic(4.0f);
        }

        StatsManager.Instance.QuickEvent("optionsClick", false);
        var menu = UI.OpenMenu("lobby");
        // A handler is added each time the menu opens.
        menu.OnSoundSettingsChanged += OnMusicToggled;
    }

    /// <summary>
    /// Experiments are checked in order: DailyChallenges 1 wins, then ChallengesV2UI 1, then the
    /// legacy dialog. On the daily path nothing opens once the user has the "DailyCompleted" flag.
    /// </summary>
    private void OnChallengeButtonClick() {
        if (MusicFader != null)
        {
            MusicFader.StartFadeInCurrentMusic(4.0f);
        }

        if (UserManager.Instance.GetExperiment("DailyChallenges") == 1) {
            if (!UserManager.Instance.User.HasFlag("DailyCompleted")) {
                var dialog = UI.DialogManager.CreateAndQueueDialog<TimedChallengeDialogDaily>("TimedChallengeDialogDaily");
                dialog.Init("lobby", UI);
            }
        }
        else if (UserManager.Instance.GetExperiment("ChallengesV2UI") == 1) {
            if (ChallengeManager.Instance.ActiveChallenge != null) {
                var dialog = UI.DialogManager.CreateAndQueueDialog<TimedChallengeDialogV2>("TimedChallengeDialogV2");
                dialog.Init(ChallengeManager.Instance.ActiveChallenge, "lobby");
            } else {
                // Under V2 with no active challenge, the badge dialog opens instead.
                var dialog = UI.DialogManager.CreateAndQueueDialog<BadgeUIDialog>("BadgeUIDialog");
                dialog.Init("lobby");
            }
        }
        else {
            if (ChallengeManager.Instance.ActiveChallenge != null) {
                var dialog = UI.DialogManager.CreateAndQueueDialog<TimedChallengeDialog>("TimedChallengeDialog");
                dialog.Init(ChallengeManager.Instance.ActiveChallenge, "lobby", true);
            }
        }
    }

    /// <summary>
    /// Downloads the event image before showing anything. On an error or a missing texture, no
    /// dialog appears and no seen time is stored, so the next Start tries again.
    /// </summary>
    private IEnumerator LoadGameEventDialog(GameEvent ev)
    {
        WWW www = new WWW( ev.ImageURL );
        yield return www;

        if (string.IsNullOrEmpty(www.error) && www.texture != null)
        {
            string dialogToLoad = "GameEventDialog";
            var config = PlatformConstants.GetConfig<UXConfig>();
            // If a UXConfig is present, the "GameEventDialog_1" prefab is used instead.
            if (config != null)
            {
                dialogToLoad = "GameEventDialog_1";
            }

            var dialog = UI.DialogManager.CreateAndQueueDialog<GameEventDialog>(dialogToLoad);
            dialog.Init(ev, www.texture);

            // The seen time stored under the event's key drives the 4-hour check in Start.
            UserManager.Instance.User.Dates[ev.GetDialogSeenKey()] = DateTime.Now;
        }
    }

    /// <summary>
    /// Restarts the music fade and plays the credit roll-up sound.
    /// </summary>
    private void RedeemedCreditsDialog_OnClose() {
        if (MusicFader != null)
        {
            MusicFader.StartFadeInCurrentMusic(4.0f);
        }

        SlotsAudioManager.Instance.Play(Resources.Load("Audio/CreditsRollUp") as AudioClip);
    }

    /// <summary>
    /// Clears the machine filter, then runs the jackpot reset logic only when progressive jackpot
    /// configs exist and suspends it otherwise.
    /// </summary>
    private void InitProgressives()
    {
        PersistedLogicManager.Instance.SetMachineFilter(string.Empty);

        if (GameConfig.Instance.ProgressiveJackpotConfigs.Count > 0)
        {
            PersistedLogicManager.Instance.StartJackpotResetLogic();
        } else {
            PersistedLogicManager.Instance.SuspendJackpotResetLogic();
        }
    }

    /// <summary>
    /// Loops once per second with no exit. Each pass re-evaluates button visibility and countdown
    /// text from ChallengeManager.
    /// </summary>
    private IEnumerator UpdateChallengeTimer()
    {
        while (true)
        {
            if (ChallengeButton != null)
            {
                if (UserManager.Instance.GetExperiment("ChallengesV2UI") == 1)
                {
                    if (ChallengeManager.Instance.CanShowChallengeButton())
                    {
                        ChallengeButton.gameObject.SetActive(true);
                    }
                    else
                    {
                        ChallengeButton.gameObject.SetActive(false);
                    }
                }
                else
                {
                    // Legacy mode toggles the button only when its shown state and the presence of
                    // a challenge disagree.
                    bool displayed = ChallengeButton.gameObject.activeSelf;
                    if (displayed != (ChallengeManager.Instance.ActiveChallenge != null))
                    {
                        ChallengeButton.gameObject.SetActive(ChallengeManager.Instance.ActiveChallenge != null);
                    }
                }
            }

            if (ChallengeCountdownText != null && ChallengeManager.Instance.ActiveChallenge != null)
            {
                string remainingTime = ChallengeManager.Instance.FormatRemainingTime(ChallengeManager.Instance.ActiveChallenge);
                if (UserManager.Instance.GetExperiment("ChallengesV2UI") == 1) {
                    // Text is committed only when it changes, which avoids a Commit every second.
                    // Under V2, an empty remaining time means the challenge is shown as "Active!".
                    if (!remainingTime.Equals(string.Empty) && !remainingTime.Equals(ChallengeCountdownText.text)) {
                        ChallengeCountdownText.text = remainingTime;
                        ChallengeCountdownText.Commit();
                    }
                    else if (remainingTime.Equals(string.Empty) && !ChallengeCountdownText.text.Equals("Active!")) {
                        ChallengeCountdownText.text = "Active!";
                        ChallengeCountdownText.Commit();
                    }
                }
                else {
                    if (!remainingTime.Equals(ChallengeCountdownText.text)) {
                        ChallengeCountdownText.text = remainingTime;
                        ChallengeCountdownText.Commit();
                    }
                }
            }
            else if (UserManager.Instance.GetExperiment("ChallengesV2UI") == 1) {
                // Under V2, when there is no countdown to show, the label reads "More Soon!".
                ChallengeCountdownText.text = "More Soon!";
                ChallengeCountdownText.Commit();
            }

            if (DailyChallengeCompletedText != null) {
                // Cleared on every pass and refilled below only when a daily challenge has at
                // least a second left.
                DailyChallengeCompletedText.text = string.Empty;
            }

            // The daily challenge block runs last, so under DailyChallenges 1 it overrides the
            // visibility set above: the button is shown while visible challenges exist and hidden
            // otherwise.
            if (UserManager.Instance.GetExperiment("DailyChallenges") == 1 && ChallengeButton != null) {
                //Display the userd to press the
                //button as long as it is the current period (between 8 AM and 8 AM) EST
                if (ChallengeManager.Instance.VisibleChallenges.Count > 0)
                {
                    //User has seen all challengers - let's show the button again - no one said they can see it twice!
                    if (!ChallengeButton.gameObject.activeSelf)
                    {
                        ChallengeButton.gameObject.SetActive(true);
                    }

                    //Let's make sure the timer is displayed
                    User user = UserManager.Instance.User;
                    if (ChallengeManager.Instance.ActiveChallenges.Count > 0)
                    {
                        Challenge activeChallenge = ChallengeManager.Instance.GetFirstInProgressChallenge(user);
                        TimeSpan remainingTime = ChallengeManager.Instance.CalculateTimeRemaining(activeChallenge);
                        //Let's us know if the current `Active` challenge is expired then the progress won't update.
                        if (remainingTime.TotalSeconds >= 1)
                        {
                            string currentTime = ChallengeManager.Instance.FormatRemainingTimeShort(activeChallenge);
                            if (currentTime != string.Empty)
                            {
                                ChallengeCountdownText.text = currentTime; //update the progress bar
                                ChallengeCountdownText.Commit();
                                if (DailyChallengeCompletedText != null)
                                {
                                    // Shows the completed repeatable count over the required
                                    // number, for example "2/5".
                                    DailyChallengeCompletedText.text = ChallengeManager.Instance.GetCompletedRepeatableChallenges(user) + "/" + GameConfig.Instance.ManagedGameConfig.DailyChallengeRequiredNum;
                                }
                            }
                        }
                    }

                    if (DailyChallengeEndStartText != null)
                    {
                        // The label reads "NEXT IN:" after the daily set is completed and "ENDS
                        // IN:" while it is still open.
                        if (user.HasFlag("DailyCompleted")) {
                            DailyChallengeEndStartText.text = "NEXT IN:";
                        }
                        else {
                            DailyChallengeEndStartText.text = "ENDS IN:";
                        }
                    }
                }
                else {
                    //hide the button
                    ChallengeButton.gameObject.SetActive(false);
                }
            }

            

            yield return new WaitForSeconds(1f);
        }
    }

    /// <summary>
    /// Refreshes every second while the bonus cannot be collected, then once more after it becomes
    /// collectable, and ends. Collection and wheel spins start it again.
    /// </summary>
    protected virtual IEnumerator UpdateDailyBonusTimer()
    {
        while (!CanCollectDailyBonus())
        {
            UpdateDailyBonusButtonState();
            yield return new WaitForSeconds(1f);
        }

        UpdateDailyBonusButtonState();
    }

    /// <summary>
    /// Reads the first active HourlyBonusModifier, using 1 and 1 when there is none, and syncs the
    /// event badge. It then lays out either the ready state or the cooldown timer, and both paths
    /// end by resetting the image and title sprites.
    /// </summary>
    protected void UpdateDailyBonusButtonState() {
        HourlyBonusModifier modifier = Modifier.GetFirstActive<HourlyBonusModifier>();
        var cooldownMultiplier = modifier != null ? modifier.CooldownMultiplier : 1;
        var creditsMultiplier = modifier != null ? modifier.CreditsMultiplier : 1;

        UpdateDailyBonusEventState(cooldownMultiplier, creditsMultiplier);

        if (CanCollectDailyBonus()) {
            // The bounce is built once per ready period: a loop of 0.3 s up by 1 unit and 0.5 s
            // down by 1 unit (both relative), then a 1 s pause. Loops(-1) repeats it forever.
            if (EnableDailyBonusBounce && DailyBonusBounce == null)
            {
                DailyBonusBounceStartingPosition = DailyBonusImage.transform.parent.localPosition;
                DailyBonusBounce = new Sequence(new SequenceParms().Loops(-1));
                DailyBonusBounce.Append(HOTween.To(DailyBonusImage.transform.parent, 0.3f, new TweenParms().Prop("localPosition", new Vector3(0, 1f, 0), true).Ease(EaseType.EaseOutSine)));
                DailyBonusBounce.Append(HOTween.To(DailyBonusImage.transform.parent, 0.5f, new TweenParms().Prop("localPosition", new Vector3(0, -1f, 0), true).Ease(EaseType.EaseInSine)));
                DailyBonusBounce.AppendInterval(1f);
                DailyBonusBounce.Play();
            }

            if (DailyBonusVFX != null && !DailyBonusVFX.activeSelf) {
                DailyBonusVFX.SetActive(true);
            }
            DailyBonusEventDescription.gameObject.SetActive(true);
            DailyBonusTimerSprite.SetActive(false);
            if (!DailyBonusButtonSprite.gameObject.activeSelf) {
                DailyBonusButtonSprite.gameObject.SetActive(true);
            }
            DailyBonusText.text = "Ready";
            // The plain bonus image comes back only when no modifier is active; otherwise
            // UpdateDailyBonusEventState has replaced it with the event art.
            if (!DailyBonusImage.gameObject.activeSelf && cooldownMultiplier == 1 && creditsMultiplier == 1)
            {
                DailyBonusImage.gameObject.SetActive(true);
            }
            if (RateAppPostBonusUI != null && RateAppPostBonusUI.gameObject.activeSelf)
            {
                RateAppPostBonusUI.gameObject.SetActive(false);
            }
        } else {
            if (DailyBonusButtonSprite.gameObject.activeSelf) {
                DailyBonusButtonSprite.gameObject.SetActive(false);
            }

            // Killing the loop mid-tween leaves the parent displaced, so its saved position is
            // restored.
            if (DailyBonusBounce != null) {
                DailyBonusBounce.Kill();
                DailyBonusBounce = null;
                DailyBonusImage.transform.parent.localPosition = DailyBonusBounceStartingPosition;
            }

            if (DailyBonusVFX != null && DailyBonusVFX.activeSelf) {
                DailyBonusVFX.SetActive(false);
            }

            User user = UserManager.Instance.User;
            // The end time is LastCollection plus DailyBonusMinuteDuration minutes.
            DateTime endTime = (user.LastCollection + TimeSpan.FromMinutes(user.DailyBonusMinuteDuration));
            TimeSpan remainingTime = endTime - DateTime.Now;
            // Only the Minutes and Seconds components are formatted, so 1:05:30 left shows as
            // 05:30. The third field scales 0–999 ms by 0.06 into 0–59, so 500 ms gives 30.
            string time = ShowTimerThirds ? String.Format("{0:00}:{1:00}:{2:00}", remainingTime.Minutes, remainingTime.Seconds, (int)(remainingTime.Milliseconds * .06f)) : string.Format("{0:00}:{1:00}", remainingTime.Minutes, remainingTime.Seconds);
            DailyBonusText.text = time;
            DailyBonusTimerSprite.SetActive(true);
            // During cooldown, when rate-us is available at multiplier 100, the rate-app widget
            // replaces the bonus image (or the event description when a modifier is active);
            // otherwise they swap back. The widget's label mirrors the timer.
            if (RateAppTimerText != null)
            {
                var rateUsAvailable = RateAppDialogV2.CanShowFromMultiplier(100);
                if (rateUsAvailable)
                {
                    if (DailyBonusImage.gameObject.activeSelf && cooldownMultiplier == 1 && creditsMultiplier == 1)
                    {
                        DailyBonusImage.gameObject.SetActive(false);
                    }
                    else if (DailyBonusEventDescription.gameObject.activeSelf)
                    {
                        DailyBonusEventDescription.gameObject.SetActive(false);
                    }
                    if (!RateAppPostBonusUI.gameObject.activeSelf)
                    {
                        RateAppPostBonusUI.gameObject.SetActive(true);
                    }
                }
                else
                {
                    if (!DailyBonusImage.gameObject.activeSelf && cooldownMultiplier == 1 && creditsMultiplier == 1)
                    {
                        DailyBonusImage.gameObject.SetActive(true);
                    }
                    else if (!DailyBonusEventDescription.gameObject.activeSelf)
                    {
                        DailyBonusEventDescription.gameObject.SetActive(true);
                    }
                    if (RateAppPostBonusUI.gameObject.activeSelf)
                    {
                        RateAppPostBonusUI.gameObject.SetActive(false);
                    }
                }
                RateAppTimerText.text = time;
            }
        }

        DailyBonusImage.SetSprite("DailyBonusButton");
        DailyTitleSprite.SetSprite("DailyBonus");
    }

    /// <summary>
    /// Stores each multiplier as a user resource while it differs from 1 and removes it once it is
    /// back at 1. It then shows the event badge with double, time or credits art, or hides the
    /// badge and restores the plain image when both multipliers are 1.
    /// </summary>
    private void UpdateDailyBonusEventState( double cooldownMultiplier, double creditsMultiplier )
    {
        if (cooldownMultiplier != 1)
        {
            UserManager.Instance.User.SetResource("DailyBonusTimeMultiplier", cooldownMultiplier);
        }
        else if (UserManager.Instance.User.Resources.ContainsKey("DailyBonusTimeMultiplier"))
        {
            UserManager.Instance.User.Resources.Remove("DailyBonusTimeMultiplier");
        }

        if (creditsMultiplier != 1)
        {
            UserManager.Instance.User.SetResource( "DailyBonusCreditMultiplier", creditsMultiplier );
        }
        else if(UserManager.Instance.User.Resources.ContainsKey("DailyBonusCreditMultiplier") )
        {
            UserManager.Instance.User.Resources.Remove("DailyBonusCreditMultiplier");
        }

        if (cooldownMultiplier != 1 || creditsMultiplier != 1)
        {
            if (!DailyBonusEventRoot.gameObject.activeSelf)
            {
                DailyBonusEventRoot.gameObject.SetActive(true);
                DailyBonusEventDescription.gameObject.SetActive(true);
                DailyBonusImage.gameObject.SetActive(false);
            }
            // When both multipliers differ from 1, the double badge is used; otherwise the art
            // matches whichever one differs.
            if ( cooldownMultiplier != 1 && creditsMultiplier != 1)
            {
                DailyBonusEventIcon.SetSprite("BonusDoubleBumpBadge");
            }
            else if ( cooldownMultiplier != 1 )
            {
                DailyBonusEventIcon.SetSprite("BonusBumpTimeBadge");
            }
            else if ( creditsMultiplier != 1 )
            {
                DailyBonusEventIcon.SetSprite("BonusBumpCreditsBadge");
            }
        }
        else if (DailyBonusEventRoot.gameObject.activeSelf)
        {
            DailyBonusEventRoot.gameObject.SetActive(false);
            DailyBonusImage.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Entry point for the bonus button; DailyBonusButton_OnClick checks collectability again
    /// before acting.
    /// </summary>
    private void BonusButton_OnClick()
    {
        if (MusicFader != null)
        {
            MusicFader.StartFadeInCurrentMusic(4.0f);
        }

        if (CanCollectDailyBonus()) {
            DailyBonusButton_OnClick();
        }
    }

    private void DailyBonusButton_OnClick()
    {
        if (MusicFader != null)
        {
            MusicFader.StartFadeInCurrentMusic(4.0f);
        }

        if (CanCollectDailyBonus())
        {

            // When UI allows the deluxe collect page, collection goes through the VIP purchase
            // dialog's collect handler instead of calling CollectDailyBonus directly.
            if (UI.CanShowDeluxeCollectBonusBuyPage())
            {
                StatsManager.Instance.LogEvent("DailyBonusLobbyClick", new Dictionary<string, object>(), false, 0, false, 0);
                var vipscreen = UI.ShowPurchaseDialog("collectDailyBonus", string.Empty, null, "MainPage") as VIPDeluxePurchaseDialog;
                vipscreen.CollectBonusButton_OnClick();
            }
            else
            {
                CollectDailyBonus();
            }
        }
    }

    /// <summary>
    /// Public entry that returns early when nothing can be collected. For "CollectCoin" the bonus
    /// is credited here; any other type opens the wheel, and its spin grants the reward.
    /// </summary>
    public void CollectDailyBonus() {
        if (MusicFader != null)
        {
            MusicFader.StartFadeInCurrentMusic(4.0f);
        }


        if (!CanCollectDailyBonus()) {
            return;
        }

        if (GameConfig.Instance.ManagedGameConfig.DailyBonusType == "CollectCoin") {

            User user = UserManager.Instance.User;
            // The save happens right after CollectBonus, before any effects. A null gain skips
            // everything below, including the timer restart.
            Resource creditGain = user.CollectBonus();
            UserManager.Instance.Save(true);
            if (creditGain != null)
            {
                StatsManager.Instance.AppendHeartbeatStatsData("Inflow", "dailyBonus", creditGain.Count);
                StatsManager.Instance.LogEvent("collectDailyBonus", new Dictionary<string, object>()
                {
                        {"playerLevel" , user.Level.LevelNum.ToString()},
                        {"credits" , creditGain.Count.ToString()}
                }, false, 0, true, 0);

                if (DailyBonusAnimationPrefab)
                {
                    Instantiate(DailyBonusAnimationPrefab, DailyBonusCoinEmitter.transform.position, Quaternion.identity);
                    SlotsAudioManager.Instance.Play(Resources.Load("Audio/CreditsRollUp") as AudioClip);
                }

                // Example: a gain of 1200 with a 200 buff shows "+1000 Credits". A VIP tier with
                // DailyBonusPercent 0.1 then adds round(100) = 100, so the second flyup shows
                // "+300 Bonus" and the user is saved again.
                double bonusDifference = user.DailyBonusCreditBuff;
                double creditsCollected = creditGain.Count - bonusDifference;

                FlyupText dailyBonusFlyup = Instantiate(FlyupTextPrefab, Vector3.zero, Quaternion.identity);
                if (dailyBonusFlyup != null)
                {
                    dailyBonusFlyup.transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
                    dailyBonusFlyup.Fire("+" + creditsCollected + " Credits", new Vector3(240.0954f, -164.8704f, 412f));
                }

                //Do VIP things
                VIPConfig vipConfig = PlatformConstants.GetConfig<VIPConfig>();
                // The tier index from VIPUserEx picks the tier whose DailyBonusPercent applies to
                // the base amount.
                VIPTier vipTier = vipConfig.Tiers[VIPUserEx.CalculateVIPTier(user, vipConfig.Tiers)];
                double vipBonus = Math.Round(creditsCollected * vipTier.DailyBonusPercent);
                user.Credits += vipBonus;
                bonusDifference += vipBonus;
                UserManager.Instance.Save(true);

                if (bonusDifference > 0) {
                    FlyupText dailyBonusFlyup2 = Instantiate(FlyupTextPrefab, Vector3.zero, Quaternion.identity);
                    dailyBonusFlyup2.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
                    dailyBonusFlyup2.Fire("+" + bonusDifference + " Bonus", new Vector3(240.0954f, -140f, 412f));
                }


                // Grant Win Points if the user is low
                if (user.Credits - creditGain.Count < user.Level.LowBalanceThreshold0) {
                    // Win points are granted when the balance minus this gain is below the level's
                    // LowBalanceThreshold0.
                    user.GrantWinPoints(user.Level.WinPointsOnCollect);
                }


                IncentiveManager.Instance.FlushAndCreateDailyBonusIncentive();
                // Restarts the timer coroutine, which ended when the bonus became collectable.
                StartCoroutine(UpdateDailyBonusTimer());

                ChallengeManager.Instance.OnCollectHourly();
            }
        } else {
            // Lazily create the cash wheel if it doesn't exist
            if (WheelInstance == null) {
                // Parented with worldPositionStays false so the prefab keeps its local layout
                // under WheelContainer; the handlers are attached only when the wheel is created.
                WheelInstance = Instantiate(LobbyWheelPrefab);
                WheelInstance.transform.SetParent(WheelContainer.transform, false);
                WheelInstance.UpdatePayouts(WheelMachine.GetPayoutMap());

                if (WheelInstance.CreditView != null) {
                    WheelInstance.CreditView.ListenForChanges(UserManager.Instance.User);
                }

                WheelInstance.OnSpinClick += OnWheelSpinClick;
                WheelInstance.BackToLobbyButton.OnClick += OnBackToLobbyClick;
            }

            // The lobby UI is hidden while the wheel is shown; OnBackToLobbyClick reverses both.
            if (UIContainer != null) {
                UIContainer.SetActive(false);
            }

            WheelInstance.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// For "CollectCoin", UILogic decides; for any other type, the wheel machine's CanSpin does.
    /// </summary>
    public bool CanCollectDailyBonus()
    {
        if (GameConfig.Instance.ManagedGameConfig.DailyBonusType != "CollectCoin") {
            return WheelMachine.CanSpin();
        }

        return UI.CanCollectDailyBonus();
    }

    private void OnBackToLobbyClick() {
        if (MusicFader != null)
        {
            MusicFader.StartFadeInCurrentMusic(4.0f);
        }

        if (UIContainer != null) {
            UIContainer.SetActive(true);
        }

        // Called by the back button and at the end of SpinWheel.
        WheelInstance.gameObject.SetActive(false);
    }

    private void OnWheelSpinClick(LobbyWheel wheel) {
        if (MusicFader != null)
        {
            MusicFader.StartFadeInCurrentMusic(4.0f);
        }

        // Clicks during a spin are ignored.
        if (!wheel.IsIdle) {
            return;
        }

        if (WheelInstance.CreditView != null) {
            // The balance display is frozen before Spin so the credited reward does not appear
            // until SpinWheel resumes it.
            WheelInstance.CreditView.PauseUpdates();
        }

        // A null result means no spin took place, and the method returns.
        var result = WheelMachine.Spin();
        if (result == null) {
            return;
        }

        StatsManager.Instance.QuickEvent("collectDailyBonus", false);
        IncentiveManager.Instance.FlushAndCreateDailyBonusIncentive();
        StatsManager.Instance.AppendHeartbeatStatsData("Inflow", "wheel", result.CreditGain);
        StartCoroutine(SpinWheel(WheelInstance, result));
        StartCoroutine(UpdateDailyBonusTimer());
    }

    /// <summary>
    /// Waits out the start phase, stops on the result's reward type and waits until the wheel is
    /// idle. It then waits 2 s before resuming the balance and 4 s more before returning to the
    /// lobby, so at least 6 s pass after the wheel stops.
    /// </summary>
    private IEnumerator SpinWheel(LobbyWheel wheel, LobbyWheelResult result) {
        WheelInstance.StartSpin();
        while (wheel.IsStarting) {
            yield return null;
        }

        wheel.StopAtReward(result.WheelReward.RewardType);
        while (!wheel.IsIdle) {
            yield return null;
        }

        // Stop displaying the balance info for a second or so while we play out the "Credits Added" flyup etc
        yield return new WaitForSeconds(2.0f);
        if (wheel.CreditView != null) {
            wheel.CreditView.ResumeUpdates();
        }

        // Give the player some time to admire their winnings
        yield return new WaitForSeconds(4.0f);

        // Back to base camp
        OnBackToLobbyClick();
    }



    /// <summary>
    /// Only cards with a Bundle open a machine, and the scroll position is saved first so Start can
    /// restore it. The card must be a DownloadableLobbyCard, or the cast throws.
    /// </summary>
    protected void OnCardClick(LobbyCard card) {
        if (MusicFader != null)
            MusicFader.ResetIdleElapsedTime();

        if (card.Bundle != null) {            
            UserManager.Instance.User.LastLobbyPosition = (double)PageContainer.position.x;
            UserManager.Instance.User.LobbyPositionSaved = true;
            TransitionToSlot(card.Bundle, (DownloadableLobbyCard)card);
        }
    }

    /// <summary>
    /// Makes room for a cross-promo card: PageOffset grows by 12, the page shifts right by 12, and
    /// the promo card sits at local x -14 inside PageContainer. ContentLength picks up the larger
    /// offset the next time SetActiveFilter runs.
    /// </summary>
    public override void ShowPromoImage( CrossPromotion promo, tk2dSpriteCollectionData promoSpriteData ) {
        PageOffset += 12f;
        var prefab = Resources.Load<GameObject>("DialogPrefabs/CrossPromoLobbyCard");
        prefab = Instantiate(prefab) as GameObject;
        prefab.transform.parent = PageContainer;
        tk2dSprite sprite = prefab.GetComponent<tk2dSprite>();
        sprite.SetSprite( promoSpriteData, "Image" );
        prefab.transform.localScale = Vector3.one;
        prefab.transform.localPosition = new Vector3(-14f,0f, -0.5f);
        Shift(12f);

        tk2dUIItem buttonLink = prefab.GetComponent<tk2dUIItem>();
        if( buttonLink != null ) {
            buttonLink.OnClick += () => {
                CrossPromotionManager.TriggerCrossPromo( promo, CrossPromotion.Placement.LobbyCard );
            };
        }
    }

    /// <summary>
    /// Moves the Page rather than PageContainer, so BuildPages must have run; the container's
    /// scroll position is left as it is.
    /// </summary>
    public void Shift(float amount) {
        if (MusicFader != null)
            MusicFader.ResetIdleElapsedTime();

        Page.transform.localPosition += new Vector3(amount, 0f);
    }

    public override void ShowUserMod(UserMod userMod)
    {
        if (ModNotif == null) return;
        ModNotif.Text.text = userMod.Message; ModNotif.Text.Commit();
        if (UI != null)
        {
            UI.DialogManager.Queue(ModNotif);
        }
    }

    private void PrevPageButton_OnClick() {
        if (MusicFader != null)
            MusicFader.ResetIdleElapsedTime();

        // Steps back only when at least one full page has been scrolled off. With a width of 48, x
        // -50 tweens to -2, while x -40 does nothing.
        if (PageContainer.position.x <= (-PageUnitWidth) && !AnimatingPage) {
            AnimatingPage = true;
            HOTween.To(PageContainer, 0.2f, new TweenParms()
                .Ease(EaseType.EaseOutSine)
                .Prop("position", new Vector3(PageUnitWidth, 0f), true)
                .OnComplete(delegate {
                    AnimatingPage = false;
                }));
        }
    }

    private void NextPageButton_OnClick() {
        if (MusicFader != null)
            MusicFader.ResetIdleElapsedTime();

        // Steps forward while content remains past one page. With x -100, ContentLength 200 and
        // width 48, the sum is 52 > 0, so it moves to -148 and then to -196. At -196 the sum is
        // -44, and further clicks do nothing.
        if (PageContainer.position.x + ScrollArea.ContentLength - PageUnitWidth > 0 && !AnimatingPage) {
            AnimatingPage = true;
            HOTween.To(PageContainer, 0.2f, new TweenParms()
                .Ease(EaseType.EaseOutSine)
                .Prop("position", new Vector3(-PageUnitWidth, 0f), true)
                .OnComplete(delegate {
                    AnimatingPage = false;
                }));
        }
    }

    /// <summary>
    /// Cycles the shimmer pool: at tick 7 with six entries, index 1 is activated and index 2 is
    /// deactivated.
    /// </summary>
    private void UpdateLobbyVFX() {
        int activeIndex = VFXTick % VFXShimmerPool.Length;
        int deactiveIndex = (activeIndex + 1) % VFXShimmerPool.Length;

        // The cast applies to PageUnitWidth before the division, so a width of 48 gives 9 slots
        // and the shimmer x is slot * 9; tick 7 puts it at 63. PageUnitWidth must be at least 5,
        // because a slot count of 0 would make the modulo throw.
        int intervals = (int)PageUnitWidth / 5;
        int at = VFXTick % intervals;

        var vfx = VFXShimmerPool[activeIndex];
        var pos = vfx.transform.position;
        pos.x = at * intervals;
        vfx.transform.position = pos;
        vfx.SetActive(true);

        vfx = VFXShimmerPool[deactiveIndex];
        vfx.SetActive(false);

        var tempTick = VFXTick;

        if (Page != null) {
            Page.ShineRandom();
        }

        if (GiftingVFX != null) {
            // Uses a nine-second cycle: the gifting glow is on where tick % 9 is 0 or 1, and the
            // VIP glow where it is 6 or 7, so the two never overlap.
            GiftingVFX.SetActive((VFXTick % 9) < 2);
        }

        if (VIPVFX != null) {
            VIPVFX.SetActive((VFXTick + 3) % 9 < 2);
        }

        VFXTick++;
    }

    /// <summary>
    /// Spawns CreditWinPrefab at CreditEmitter when both are set, and plays the roll-up sound.
    /// </summary>
    public override void EmitCoinDoobers() {
        if (CreditWinPrefab != null && CreditEmitter != null) {
            Instantiate(CreditWinPrefab, CreditEmitter.transform.position, Quaternion.identity);
        }

        if (SlotsAudioManager.Instance != null) {
            SlotsAudioManager.Instance.Play(Resources.Load("Audio/CreditsRollUp") as AudioClip);
        }        
    }

    /// <summary>
    /// Mutes the track rather than stopping it, so StartMusic can restore the volume without
    /// restarting it.
    /// </summary>
    public override void StopMusic() {
        if(BackgroundMusic != null)
            BackgroundMusic.volume = 0f;
    }

    public override void StartMusic() {
        OnMusicToggled();
    }

    public override void PauseCreditView() {
        CreditView.PauseUpdates();
    }

    public override void StartCreditView() {
        CreditView.ResumeUpdates();
    }

    public override void HideSweepstakesDoggler()
    {
        CreditView.HideSweepstakesDoggler();
    }

    /// <summary>
    /// Builds the single page under PageContainer, wires card clicks, applies the filter and sizes
    /// the scroll area. Column tracking in Update begins only after WaitForPageBuild finishes.
    /// </summary>
    public virtual void BuildPages() {
        // Without the filter tabs, the stored filter is forced to "All".
        if (UserManager.Instance.GetExperiment("VideoSlotsIntro") <= 0 && UserManager.Instance.GetExperiment("BigHitLobbyMaster") != 2) {
            UserManager.Instance.User.SetString("LobbyFilter", "All");
        }

        SetupLobbyFilters();

        Page = Instantiate(LobbyPagePrefab) as LobbyPage;
        Page.CenterOnCard = CenterLobbyOnCard;
        Page.transform.parent = PageContainer;
        Page.transform.localPosition = new Vector3(PageOffset, 0, 0);
        Page.transform.localScale = new Vector3(1, 1, 1);
        Page.OnCardClick += OnCardClick;

        CurrentFavoriteMachinesString = UserManager.Instance.GetFavoriteMachinesString();

        //for video slots
        if (UserManager.Instance.GetExperiment("VideoSlotsIntro") > 0 || UserManager.Instance.GetExperiment("BigHitLobbyMaster") == 2)
        {
            // In tab mode the saved filter is restored, defaulting to "All".
            if (UserManager.Instance.User.HasString("LobbyFilter"))
            {
                SetActiveFilter(UserManager.Instance.User.GetString("LobbyFilter"));
            }
            else
            {
                SetActiveFilter("All");
            }
        }
        else if (UserManager.Instance.GetExperiment("ExplicitAllPage") > 0)
        {
            SetActiveFilter("All");
        }
        else
        {
            //for keeping things default
            SetActiveFilter("All");
        }

        // Example: 12 columns of width 16 with an offset of 0 give 12 * 16 + 0 + 20 = 212, plus 10
        // when the carousel experiment is on. SetActiveFilter has already set this value with the
        // same formula.
        ScrollArea.ContentLength = (Page.Columns * Page.SingleCardWidth) + PageOffset + 20f;

        if (UserManager.Instance.GetExperiment("LargeLobbyCarousel") > 0) {
            ScrollArea.ContentLength += 10f;
        }

        var newCard = Page.MostRecentlyUnlockedCard;
        if (newCard != null)
        {
            // The most recently unlocked card, if there is one, plays its unlock animation.
            newCard.PlayUnlockAnimation();
        }

        StartCoroutine(WaitForPageBuild());
    }

    /// <summary>
    /// Waits four end-of-frames so the card layout settles before Update starts reading columns.
    /// </summary>
    private IEnumerator WaitForPageBuild() {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        PageBuilt = true;
        yield return null;
    }

    /// <summary>
    /// Populates the carousel only when LargeLobbyCarousel is exactly 1, whereas Start keeps the
    /// carousel visible for any nonzero value.
    /// </summary>
    protected override void LoadCarousel() {
        if (UserManager.Instance.GetExperiment("LargeLobbyCarousel") == 1 && Carousel != null) {
            StartCoroutine(Carousel.Populate(LobbyCarouselManager.Instance.LobbyCarouselItems));
        }
    }

    // Find all cards that match specified machine and refresh icon (we could have many if they're using "Filter" on the lobby screen)
    public override void UpdateCardDownloadStatus(string machineName) {
        if (Page != null) {
            // Only enabled cards are checked.
            List<LobbyCard> enabledCards = Page.GetEnabledCards();
            foreach (LobbyCard card in enabledCards)
                if (card != null && card.MachineName == machineName)
                    card.UpdateDownloadIcon();
        }
        
    }

    /// <summary>
    /// Tabs are shown and wired only under VideoSlotsIntro &gt; 0 or BigHitLobbyMaster 2; each tab
    /// sets its filter and logs "selectFilter". Handlers are added with +=, so each call adds
    /// another set.
    /// </summary>
    private void SetupLobbyFilters()
    {
        if (UserManager.Instance.GetExperiment("VideoSlotsIntro") > 0 || UserManager.Instance.GetExperiment("BigHitLobbyMaster") == 2)
        {
            if (LobbyTab_All != null)
            {
                LobbyTab_All.gameObject.SetActive(true);
                LobbyTab_All.OnClick += () => { 
                    SetActiveFilter("All");
                    StatsManager.Instance.LogEvent("selectFilter", new Dictionary<string, object>() { { "filterType", "All" } }, false, 0, false, 0);
                };
            }

            if (LobbyTab_Classic != null)
            {
                LobbyTab_Classic.gameObject.SetActive(true);
                LobbyTab_Classic.OnClick += () => { 
                    SetActiveFilter("Classic");
                    StatsManager.Instance.LogEvent("selectFilter", new Dictionary<string, object>() { { "filterType", "Classic" } }, false, 0, false, 0);
                };
            }

            if (LobbyTab_Video != null)
            {
                LobbyTab_Video.gameObject.SetActive(true);
                LobbyTab_Video.OnClick += () => {
                    SetActiveFilter("Video");
                    StatsManager.Instance.LogEvent("selectFilter", new Dictionary<string, object>() { { "filterType", "Video" } }, false, 0, false, 0);
                };
            }

            if (LobbyTab_Favorites != null)
            {
                LobbyTab_Favorites.gameObject.SetActive(true);
                LobbyTab_Favorites.OnClick += () => {
                    SetActiveFilter("Favorites");
                    StatsManager.Instance.LogEvent("selectFilter", new Dictionary<string, object>() { { "filterType", "Favorites" } }, false, 0, false, 0);
                };
            }
        } 
        else
        {
            if (LobbyTab_Classic != null)
            {
                LobbyTab_Classic.gameObject.SetActive(false); 
            }

            if (LobbyTab_Video != null)
            {
                LobbyTab_Video.gameObject.SetActive(false);
            }

            if (LobbyTab_All != null)
            {
                LobbyTab_All.gameObject.SetActive(false);
            }

            if (LobbyTab_Favorites != null)
            {
                LobbyTab_Favorites.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Stores the key, resets every tab to the base blue, repopulates the page, then resizes and
    /// rewinds the scroll area before turning the selected tab white.
    /// </summary>
    private void SetActiveFilter(string key)
    {
        UserManager.Instance.User.SetString("LobbyFilter", key);

        // The base color is built from the 0–255 components 38, 106 and 154.
        var baseColor = new Color( 38/255f, 106/255f, 154/255f );
        tk2dSlicedSprite sprite = null;

        if (LobbyTab_All != null)
        {
            sprite = LobbyTab_All.gameObject.GetComponent<tk2dSlicedSprite>();
            if (sprite != null)
            {
                sprite.color = baseColor;
            }
        }

        if (LobbyTab_Classic != null)
        {
            sprite = LobbyTab_Classic.gameObject.GetComponent<tk2dSlicedSprite>();
            if (sprite != null)
            {
                sprite.color = baseColor;
            }
        }

        if (LobbyTab_Video != null)
        {
            sprite = LobbyTab_Video.gameObject.GetComponent<tk2dSlicedSprite>();
            if (sprite != null)
            {
                sprite.color = baseColor;
            }
        }

        if (LobbyTab_Favorites != null)
        {
            sprite = LobbyTab_Favorites.gameObject.GetComponent<tk2dSlicedSprite>();
            if (sprite != null)
            {
                sprite.color = baseColor;
            }
        }

        Page.PopulateWithFilter(key);
        Page.gameObject.SetActive(true);

        ScrollArea.ContentLength = (Page.Columns * Page.SingleCardWidth) + PageOffset + 20f;
        if (UserManager.Instance.GetExperiment("LargeLobbyCarousel") > 0) {
            ScrollArea.ContentLength += 10f;
        }
        // The scroll value goes back to 0, so a new filter starts at the first column.
        ScrollArea.Value = 0;
        // The sprite variable is reused here and now points to the chosen tab's sprite.
        switch (key)
        {
            case "All":
                if (LobbyTab_All != null)
                    sprite = LobbyTab_All.gameObject.GetComponent<tk2dSlicedSprite>();
                break;
            case "Classic":
                if (LobbyTab_Classic != null)
                    sprite = LobbyTab_Classic.gameObject.GetComponent<tk2dSlicedSprite>();
                break;
            case "Video":
                if (LobbyTab_Video != null)
                    sprite = LobbyTab_Video.gameObject.GetComponent<tk2dSlicedSprite>();
                break;
            case "Favorites":
                if (LobbyTab_Favorites != null)
                    sprite = LobbyTab_Favorites.gameObject.GetComponent<tk2dSlicedSprite>();
                break;
        }
        if (sprite != null)
        {
            sprite.color = Color.white;
        }
    }
}
