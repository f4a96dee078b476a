/*
 * Runs a slot-machine lobby scene. Start sets up stats, keeps exactly one LoadTarget, enters the
 * lobby game state, loads cached card textures and starts DoNetworkUpdates, a coroutine chain for
 * config, upgrade notices, cards, bundles, a per-user modification file, challenges, promos and
 * ads. The TransitionToSlot overloads either download a remote bundle first or go straight to
 * LoadSlot, which logs the choice, fills the shared LoadTarget and loads the slot level. Update
 * saves the scroll position every frame, and PostStart restores it. The daily streak bonus and
 * featured-machine rotation are rechecked on Start and on resume.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;
using System.Collections.Generic;
using Engine;
using Holoville.HOTween;
using System.IO;
using System.Linq;

/// <summary>
/// Derived lobbies must supply BaseScrollArea and may fill the empty virtual hooks; Update reads
/// the scroll area every frame, so it has to be usable from the first frame.
/// </summary>
public abstract class LobbyBaseBehaviour : MonoBehaviour
{
    public tk2dSpriteCollectionData LocalLobbyCardSprites;
    public tk2dSpriteCollectionData ComingSoon;
    public tk2dUIItem ScrollLeftButton;
    public tk2dUIItem ScrollRightButton;
    /// <summary>
    /// Step added to or subtracted from BaseScrollArea.Value per scroll-button click, tweened over
    /// half a second; with the default 0.1, a Value of 0.3 moves to 0.2 on left and 0.4 on right.
    /// </summary>
    public float ScrollButtonInterval = 0.1f;
    public DooberEmitter CreditEmitter;
    public GameObject CreditWinPrefab;

    public abstract tk2dUIScrollableArea BaseScrollArea { get; }

    /// <summary>
    /// Raised only after a user mod that carries a non-empty message has been applied; it is
    /// null-checked, so having no subscribers is fine.
    /// </summary>
    public event Action ReloadLobby;

    /// <summary>
    /// The one LoadTarget kept by Start; LoadSlot writes the chosen machine's name, load type and
    /// high-roller flag into it before the slot level is loaded.
    /// </summary>
    protected LoadTarget LoadTarget;

    private Tweener scrollTween;

    /// <summary>
    /// Shared by DoNetworkUpdates for the upgrade-notice JSON and by Util.TryDownloadLobbyCards.
    /// </summary>
    private readonly RemoteAssetManager m_assetManager = new RemoteAssetManager();

    public virtual void Start()
    {
        // The location is set before the Lobby_Started event is sent, so that event and later ones
        // are tagged as lobby.
        StatsManager.Instance.GameLocation = "lobby";
		StatsManager.Instance.QuickEvent("Lobby_Started");
        // Clears the featured flag on every lobby entry; LoadSlot sets it to 1 only when a
        // featured card launches a slot, so it covers a single visit.
        UserManager.Instance.User.GetResource("isFeatured").Count = 0;
        Application.targetFrameRate = 60;
        Screen.sleepTimeout = SleepTimeout.SystemSetting;

        // If no LoadTarget exists yet, one is created on a new GameObject, so LoadTarget is never
        // null after this block.
        LoadTarget = FindObjectOfType<LoadTarget>();
        if (LoadTarget == null)
        {
            var go = new GameObject("LoadTarget");
            LoadTarget = go.AddComponent<LoadTarget>();
        }

        // destroy extras
        UnityEngine.Object[] extraLoadTargets = FindObjectsOfType(typeof(LoadTarget));
        // Every other LoadTarget has its whole GameObject destroyed, leaving exactly one for
        // LoadSlot to write into.
        foreach (UnityEngine.Object target in extraLoadTargets)
        {
            if (target != LoadTarget)
            {
                Destroy((target as LoadTarget).gameObject);
            }
        }

        // Only the initial-loading and lobby states are moved into a fresh LobbyGameState; any
        // other current state is left as is.
        if (GameStateMachine.Instance.CurrentState is InitLoadingGameState ||
           GameStateMachine.Instance.CurrentState is LobbyGameState)
        {
            GameStateMachine.Instance.TransitionTo(new LobbyGameState());
        }

        // Runs before the network coroutine, so cards whose images were saved to disk earlier can
        // show them before any download finishes.
        LoadCachedLobbyCards();

        // DoNetworkUpdates spans many frames; Start carries on at once and does not wait for it.
        StartCoroutine(DoNetworkUpdates());

        AdManager.Instance.PreloadAds();

        AssetBundleManager.Instance.OnLoadError += OnAssetBundleLoadError;
        ScrollLeftButton.OnClick += ScrollLeftButton_OnClick;
        ScrollRightButton.OnClick += ScrollRightButton_OnClick;
        // Both scroll buttons start hidden.
        UpdateScrollButtonVisibility();

        // Needs a UILogic in the scene, because the bonus dialog is created and queued through its
        // DialogManager.
        CheckForConsecutiveDailyBonus();

        // Rotation applies only in experiment group 1 and from player level 8 upward.
        if (UserManager.Instance.GetExperiment("FeaturedMachine") == 1 && UserManager.Instance.User.Level.LevelNum > 7)
        {
            UpdateFeaturedMachine();
        }

        IncentiveManager.Instance.CheckAppLink();
        TriggerParams parameters = new TriggerParams();
        // The same TriggerParams instance is used for both notification scheduling and the
        // special-offer lookup.
        IncentiveManager.Instance.ScheduleTriggeredNotifications<LobbyLoadedTrigger, TriggerParams>(parameters);
        SpecialOffer specialOffer = SpecialOfferManager.Instance.GetActiveOffer<LobbyLoadedTrigger, TriggerParams>(parameters);
        if (specialOffer != null)
        {
            // The offer dialog coroutine is started on UnityRunner.Instance, not on this lobby
            // component.
            UnityRunner.Instance.StartCoroutine(SpecialOfferDialog.LoadSpecialOfferDialog(specialOffer));
        }

        //Grant Initial Cards
        RocketCardManager.Instance.GrantInitialRocketCards();
    }

    void OnDestroy()
    {
        // Kills every HOTween tween, including the scroll tweens aimed at BaseScrollArea, so none
        // keep running after the lobby is gone.
        HOTween.Kill();
    }

    /// <summary>
    /// Restores or randomizes the scroll position, shows the purchase sweetener if a token is held,
    /// and sets the lobby audio snapshot.
    /// </summary>
    protected void PostStart()
    {
        IncentiveManager.Instance.FlushAndCreateNoonIncentive();

        if (UserManager.Instance.User.GetResource("PurchaseSweetenerToken").Count > 0.0)
        {
            var uiLogic = FindObjectOfType<UILogic>();
            uiLogic.OnPurchaseSweetener(true);
        }

        // In either experiment, the first lobby visit of a day jumps to a random spot; otherwise
        // the saved position is reused.
        if (UserManager.Instance.GetExperiment("ShuffleLobbyOrder") > 1 || UserManager.Instance.GetExperiment("BigHitLobbyMaster") == 1)
        {
            var user = UserManager.Instance.User;
            // If this is the first time a user sees the lobby today place the scroll position 
            // to a random lobby position
            if (user.Stats.LastPlayedDay == null ||
                Util.ToPST(DateTime.UtcNow).Date != Util.ToPST(user.Stats.LastPlayedDay.Value).Date)
            {
                //Ensure that the lobby positions the scrolling object to a random position:
                var rand = new System.Random();
                // The day test compares calendar dates after Util.ToPST. rand.Next(n) returns 0 to
                // n-1, so a ContentLength of 3000 yields 0 to 2999, which is then negated to
                // between -2999 and 0; a length below 1 yields 0.
                int lobbyPositionInit = rand.Next((int)BaseScrollArea.ContentLength);
                lobbyPositionInit = -lobbyPositionInit;
                BaseScrollArea.Value = lobbyPositionInit;
                UserManager.Instance.User.LastLobbyPosition = lobbyPositionInit;
            }
            else if (UserManager.Instance.User.LobbyPositionSaved)
            {
                // Same day and a position was saved by Update, so the last scroll value is
                // restored.
                BaseScrollArea.Value = (float)UserManager.Instance.User.LastLobbyPosition;
            }
        }
        else if (UserManager.Instance.User.LobbyPositionSaved)
        {
            BaseScrollArea.Value = (float)UserManager.Instance.User.LastLobbyPosition;
        }

        StatsManager.Instance.QuickEvent("Lobby_StartCompleted");

        SlotsAudioManager.Instance.ChangeMixerSnapshot("Lobby", 1);
    }

    public void CenterLobbyOnCard(float xPos)
    {
        // Turns the card's x position into a 0 to 1 fraction and pushes it away from the middle.
        // For example, xPos 750 with ContentLength 1000 gives 0.75 + 0.25/4.75 ≈ 0.803, 250 gives
        // about 0.197, and 500 stays at 0.5.
        float proportion = xPos / BaseScrollArea.ContentLength;
        proportion += (proportion - 0.5f) / 4.75f; //Minor off-center alignment adjustment based on Card's X Position.

        // The scroll area's Value is tweened to that fraction over half a second.
        HOTween.To(BaseScrollArea, 0.5f, new TweenParms().Prop("Value", proportion));
    }

    public virtual void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Escape is ignored while a dialog blocks input, or when no UILogic is found.
            UILogic logic = FindObjectOfType<UILogic>();
            if (logic != null && !logic.HasDialogBlock())
            {
                // With CurrentLobby at -1, Escape switches to lobby 1 and reloads LobbyLoader
                // instead of offering to quit.
                if (UserManager.Instance.User.CurrentLobby == -1)
                {
                    UserManager.Instance.User.CurrentLobby = 1;
                    Application.LoadLevel("LobbyLoader");
                }
                else
                {
                    GenericDialog dialog = logic.DialogManager.CreateDialog<GenericDialog>("GenericDialog");
                    // Application.Quit is the confirm callback, so the app exits only if the
                    // player accepts the dialog.
                    dialog.Init("Quit Game", "Are you sure?", Application.Quit, true, true);
                    logic.DialogManager.Queue(dialog);
                }
            }
        }

        // Written every frame, so the position PostStart restores is the last one shown before
        // leaving the lobby.
        UserManager.Instance.User.LobbyPositionSaved = true;
        UserManager.Instance.User.LastLobbyPosition = BaseScrollArea.Value;
    }

    private void UpdateScrollButtonVisibility()
    {
        // Both buttons are hidden unconditionally; the click handlers call this again after each
        // scroll tween.
        ScrollLeftButton.gameObject.SetActive(false);
        ScrollRightButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Looks for each bundle's card images saved in persistentDataPath as Name.png,
    /// NameProgressive.png and NamePromo.png. Each one that loads is stored in
    /// Util.RemoteLobbyCardMap under Name, Name+"Progressive" or Name+"Promo".
    /// </summary>
    private void LoadCachedLobbyCards()
    {
        List<BundleDescription> bundles = ConfigManager.Instance.Bundles;
        if (bundles == null)
        {
            return;
        }

        if (LocalLobbyCardSprites == null)
        {
            return;
        }

        foreach (BundleDescription bundle in bundles)
        {
            // A bundle whose Name key is already in the map is skipped entirely, including its
            // Progressive and Promo files, so returning to the lobby does not reread them.
            if (Util.RemoteLobbyCardMap.ContainsKey(bundle.Name))
            {
                continue;
            }
            // -1 is the not-found default, so bundles with a built-in sprite never load a disk
            // image.
            if (LocalLobbyCardSprites.GetSpriteIdByName(bundle.Name, -1) != -1)
            {
                continue;
            }

            string promotedPath = Path.Combine(Application.persistentDataPath, bundle.Name + ".png");
            if (File.Exists(promotedPath))
            {
                // Starts as a 2x2 texture; Texture2D.LoadImage replaces its contents with the
                // decoded PNG and resizes it.
                Texture2D tex = new Texture2D(2, 2, TextureFormat.ARGB4444, false);
                // If decoding fails, the map keeps no entry for that key and the file is left on
                // disk.
                if (tex.LoadImage(File.ReadAllBytes(promotedPath)))
                {
                    Util.RemoteLobbyCardMap[bundle.Name] = tex;
                }
            }

            string promotedProgressivePath = Path.Combine(Application.persistentDataPath, bundle.Name + "Progressive.png");
            if (File.Exists(promotedProgressivePath))
            {
                Texture2D tex = new Texture2D(2, 2, TextureFormat.ARGB4444, false);
                if (tex.LoadImage(File.ReadAllBytes(promotedProgressivePath)))
                {
                    Util.RemoteLobbyCardMap[bundle.Name + "Progressive"] = tex;
                }
            }

            string promotedPromoPath = Path.Combine(Application.persistentDataPath, bundle.Name + "Promo.png");
            if (File.Exists(promotedPromoPath))
            {
                Texture2D tex = new Texture2D(2, 2, TextureFormat.ARGB4444, false);
                if (tex.LoadImage(File.ReadAllBytes(promotedPromoPath)))
                {
                    Util.RemoteLobbyCardMap[bundle.Name + "Promo"] = tex;
                }
            }
        }
    }

    private void ScrollLeftButton_OnClick()
    {
        // The sequence tweens Value by one interval over half a second, then calls
        // UpdateScrollButtonVisibility when the tween ends.
        Sequence openSeq = new Sequence();
        openSeq.Append(HOTween.To(BaseScrollArea, 0.5f, new TweenParms().Prop("Value", BaseScrollArea.Value - ScrollButtonInterval)));
        openSeq.AppendCallback(UpdateScrollButtonVisibility);
        openSeq.Play();
    }

    private void ScrollRightButton_OnClick()
    {
        Sequence openSeq = new Sequence();
        openSeq.Append(HOTween.To(BaseScrollArea, 0.5f, new TweenParms().Prop("Value", BaseScrollArea.Value + ScrollButtonInterval)));
        openSeq.AppendCallback(UpdateScrollButtonVisibility);
        openSeq.Play();
    }

    /// <summary>
    /// pauseStatus false means the app is resuming, and that is the only case handled.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        //Start a new session when the user exits from the game, goes to the app-store or -- more importantly --
        // comes back from the background.
        if (!pauseStatus)
        {
            Debug.Log("Lobby Session Start Pause");
            Debug.Log("NOTIF ID: " + ELANManager.GetNotifID());
            // The notification ID is logged and then cleared, so the next resume does not report
            // the same one again.
            ELANManager.ClearNotifID();
            StatsManager.Instance.SessionStart();
            // Safe to call repeatedly: the method returns early if a daily bonus dialog is already
            // open or queued.
            CheckForConsecutiveDailyBonus();

            if (UserManager.Instance.GetExperiment("FeaturedMachine") == 1 && UserManager.Instance.User.Level.LevelNum > 7)
            {
                UpdateFeaturedMachine();
            }
        }
    }

    public virtual void ShowPromoImage(CrossPromotion promo, tk2dSpriteCollectionData texture)
    {

    }

    public virtual void ShowUserMod(UserMod userMod)
    {

    }

    /// <summary>
    /// Clears the promoted-download failure flag whenever AssetBundleManager reports a load error;
    /// derived lobbies may override this.
    /// </summary>
    public virtual void OnAssetBundleLoadError()
    {
        AssetBundleManager.Instance.PromotedDownloadFailure = false;
    }

    public void TransitionToSlot(BundleDescription bundle, DownloadableLobbyCard card)
    {
        // The card must be a LobbyCard, because its Level is read through a cast.
        TransitionToSlot(bundle.Name, bundle.LoadType, card, (card as LobbyCard).Level);
    }

    public void TransitionToSlot(string name)
    {
        // The name-only overload skips the ComingSoon check and remote download. It passes a null
        // type when no bundle matches, and always passes level 0.
        BundleDescription bundle = ConfigManager.Instance.Bundles.FirstOrDefault(b => b.Name == name);
        LoadSlot(name, bundle != null ? bundle.LoadType : null, 0);
    }

    public void TransitionToSlot(string name, string type, DownloadableLobbyCard card, int level)
    {
        // ComingSoon placeholder cards launch nothing.
        if (name == "ComingSoon")
        {
            return;
        }

        Debug.Log(name + " " + type);
        // Remote bundles are downloaded first; every other load type launches at once with the
        // card's featured flag and the card itself.
        if (type == "Remote")
        {
            StartCoroutine(LoadSlotAsync(name, card));
        }
        else
        {
            LoadSlot(name, type, level, (card as LobbyCard).IsFeaturedMachine, card as LobbyCard);
        }
    }

    /// <summary>
    /// Works out whether the machine is still locked and whether the click came from a special
    /// card, logs selectMachine, records the featured flag and high-roller status, then loads the
    /// slot through Util.LoadSlotLevel.
    /// </summary>
    private void LoadSlot(string name, string type, int level, bool isFeatured = false, LobbyCard card = null)
    {
        //Determine if this is a Featured Slot
        bool isFeaturedMachine = false;
        BundleDescription bundleDescription = ConfigManager.Instance.Bundles.FirstOrDefault(b => b.Name == name);
        if (bundleDescription != null)
        {
            var lobbyItem = ConfigManager.Instance.LobbyLayout.FirstOrDefault(b => b.Name == name);
            if (lobbyItem != null)
            {
                // True when the player's level is below the card's unlock level; for example,
                // level 5 against an item level of 10 gives true, which is logged as
                // isFeaturedUnlocked.
                isFeaturedMachine = (UserManager.Instance.User.Level.LevelNum < lobbyItem.Level);
            }
            else
            {
                // Machines missing from the lobby layout are checked against VIP lounge configs,
                // comparing the player's VIP tier with the unlock tier.
                var vipItem = UserManager.Instance.User.LastBundleConfig.VIPLoungeConfigs.FirstOrDefault(b => b.MachineName == name);
                if (vipItem != null)
                {
                    isFeaturedMachine = (VIPUserEx.CalculateVIPTier(UserManager.Instance.User) < vipItem.UnlockTier);
                }
            }
        }

        // "All" is logged unless the user has a saved lobby filter.
        string inGameFilter = "All";
        if (UserManager.Instance.User.HasString("LobbyFilter"))
        {
            inGameFilter = UserManager.Instance.User.GetString("LobbyFilter");
        }

        //Determine if this is a Featured Click
        bool featuredClick = false; 
        List<PromotionEvent> promotionEvent = GameEventManager.Instance.ActivePromotionEvents(true);
        List<string> activeEventNames = new List<string>();

        // Only a card whose lobby item is a SpecialLobbyCardItem counts as a featured click; calls
        // without a card always log false.
        if (card != null && card.LobbyCardLobbyItem != null &&
            card.LobbyCardLobbyItem is SpecialLobbyCardItem)
        {
            featuredClick = true;
        }

        if (promotionEvent != null)
        {
            promotionEvent.ForEach(ae =>
            {
                activeEventNames.Add(ae.Key);
            });
        }

        StatsManager.Instance.LogEvent("selectMachine",
                                       new Dictionary<string, object>
                                           {
                                               { "machine", name },
                                               { "machineLevel", level },
                                               { "isFeaturedUnlocked", isFeaturedMachine },
                                               { "isFeatured", isFeatured },
                                               { "filterType", inGameFilter },
                                               { "featuredClick", featuredClick },
                                               { "activeEvents", promotionEvent }
                                           });

        // Start resets this to 0, so it stays 1 only for the slot session launched from a featured
        // card.
        UserManager.Instance.User.GetResource("isFeatured").Count = isFeatured ? 1 : 0;

        bool isHighRoller = false;
        var highRollerConfigs = UserManager.Instance.User.LastBundleConfig.HighRollerConfigs;
        if (highRollerConfigs != null)
        {
            foreach (HighRollerConfig config in highRollerConfigs)
            {
                // A machine is high-roller when any HighRollerConfig Id equals its name; the
                // search stops at the first match.
                if (config.Id == name)
                {
                    isHighRoller = true;
                    break;
                }
            }
        }

        // All LoadTarget fields are set before the level load starts, so the slot scene finds them
        // already filled.
        LoadTarget.MachineName = name;
        LoadTarget.LoadType = type;
        LoadTarget.IsHighRoller = isHighRoller;
        Util.LoadSlotLevel(name);
    }

    private IEnumerator LoadSlotAsync(string machineName, DownloadableLobbyCard card)
    {
        // A second tap during a download exits at once instead of starting another download.
        if (card.IsRemoteDownloading())
        {
            Debug.Log("Lobby already downloading");
            yield break;
        }

        var bundle = ConfigManager.Instance.Bundles.Find(b => b.Name == machineName);
        if (bundle == null)
        {
            Debug.Log("Couldnt find bundle description for slot " + machineName);
            yield break;
        }

        var loader = new AssetBundleLoader();
        loader.warmCache = true;
        // The card's progress display is bound to this loader before the download starts.
        card.ShowDownloadProgress(loader);

        string url = AssetBundleManager.GetBundleUrl(bundle);

        // The bundle is loaded with the bundle's version and cached under the machine name plus
        // "Machine".
        yield return StartCoroutine(loader.LoadBundle(url, bundle.Version, machineName + "Machine"));

        card.EndDownloadProgress(machineName);

        // Called without the card, so featuredClick is logged as false for remotely downloaded
        // slots.
        LoadSlot(machineName, bundle.LoadType, (card as LobbyCard).Level, (card as LobbyCard).IsFeaturedMachine);
    }
    
    private IEnumerator LoadConfig()
    {
        // The static version is captured before the web load. The game is updated only if the
        // version rises, for example from 12 to 13; an equal or lower version is ignored.
        int lastLoadedVersion = RemoteConfig.LastLoadedVersion;

        RemoteConfig remoteConfig = new RemoteConfig();
        yield return StartCoroutine(remoteConfig.LoadFromWeb());

        int newVersion = RemoteConfig.LastLoadedVersion;
        if (newVersion > lastLoadedVersion)
        {
            remoteConfig.UpdateGameFromConfig();
            // A GameObject named ConfigTracker must exist, since its component is used without a
            // null check.
            ConfigTracker tracker = GameObject.Find("ConfigTracker").GetComponent<ConfigTracker>();
            tracker.updateText();
        }
    }
    
    /// <summary>
    /// Steps run in this order: config, upgrade-notice request, lobby cards, bundles, user mod,
    /// experiment stats, challenges, cross-promo, ad hooks, new data download, carousel, then
    /// machine modifiers.
    /// </summary>
    private IEnumerator DoNetworkUpdates()
    {
        yield return StartCoroutine(LoadConfig());

        string upgradeUrl = RemoteAssetManager.GetPlatformUrl("VersionUpgrade.txt");
        var remoteUpgradeInfo = m_assetManager.Load<RemoteJSON>(upgradeUrl, 0, 10);
        // The handler runs when the JSON arrives; the coroutine does not wait for it and moves
        // straight on to card downloads.
        remoteUpgradeInfo.OnComplete += (RemoteAsset remoteAsset) =>
        {
            var key = "upgradeInfo";
            if (remoteUpgradeInfo.Data != null && remoteUpgradeInfo.Data.ContainsKey(key))
            {
                var upgradeInfo = remoteUpgradeInfo.Data[key] as Dictionary<string, object>;

                var message = upgradeInfo.ContainsKey("message") ?
                    upgradeInfo["message"] as string : 
                    "Upgrade your app now for the latest improvements, fixes, and machines!";

                var config = PlatformConstants.GetConfig<RateAppConfig>();
                var defaultUrl = config != null ? config.Url : "http://www.slots-publisher.example/";
                var targetUrl = upgradeInfo.ContainsKey("url") ? upgradeInfo["url"] as string : defaultUrl;
                // required counts only if it is a real bool; a missing key or any other type gives
                // false, so the dialog can be dismissed.
                var forced = upgradeInfo.ContainsKey("required") ? upgradeInfo["required"] as bool? ?? false : false;

                var logic = FindObjectOfType<UILogic>();
                // A required upgrade passes false for both trailing flags, while an optional one
                // passes true for both.
                logic.ShowGenericDialog(
                    "Install Update?",
                    message,
                    () => Util.OpenURL(targetUrl),
                    !forced,
                    !forced);
            }

            // The remote asset is disposed after every completion, whether or not upgradeInfo was
            // present.
            remoteUpgradeInfo.Dispose();
        };

        yield return StartCoroutine(Util.TryDownloadLobbyCards(m_assetManager, LocalLobbyCardSprites));

        yield return StartCoroutine(Util.TryDownloadBundle());
        
        //Load UserModifications
        UnityWebRequest usermodwww = UnityWebRequest.Get(PlatformConstants.REMOTE_GAME_BASE + "/Users/" + UserManager.Instance.User.UserID + "/UserMod.bytes");
        // Yields until the request for this user's UserMod.bytes finishes; a failed request skips
        // the whole mod block.
        yield return usermodwww.Send();
        if (UnityWebRequestEx.IsSuccessfulRequest(usermodwww))
        { //File found on server
            // Any exception while parsing or applying the mod is caught and logged, so the later
            // network steps still run; changes made before the throw are kept.
            try
            {
				StatsManager.Instance.QuickEvent("UserMod_Found" , true);
                Stream stream = new MemoryStream(usermodwww.downloadHandler.data);
                UserMod userMod = new UserMod(stream);
                // Credits are snapshotted to audit the mod. For example, 1000 before and 1500
                // after logs an Inflow of 500 under usermod; any change, including a drop, is
                // logged as the difference.
                var inflow = UserManager.Instance.User.Credits;
                if (userMod.TryExecuteMod(UserManager.Instance.User))
                {
                    if (inflow != UserManager.Instance.User.Credits)
                    {
                        var audit = UserManager.Instance.User.Credits - inflow;
                        StatsManager.Instance.AppendHeartbeatStatsData("Inflow", "usermod", audit);
                    }

                    // The user is saved immediately after a successful mod, before the
                    // per-resource events are logged.
                    UserManager.Instance.Save(true);

                    // One UserModUpdate event is sent per absolute resource and then one per
                    // delta, each tagged with its action.
                    foreach (Resource resource in userMod.Absolutes)
                    {
                        StatsManager.Instance.LogEvent("UserModUpdate", new Dictionary<string, object>
                        {
                            {"version", userMod.Version},
                            {"resource", resource.Name},
                            {"amount", resource.Count},
                            {"action", "absolute"}
                        }, false, 0L, true);
                    }
                    foreach (Resource resource in userMod.Deltas)
                    {
                        StatsManager.Instance.LogEvent("UserModUpdate", new Dictionary<string, object>
                        {
                            {"version", userMod.Version},
                            {"resource", resource.Name},
                            {"amount", resource.Count},
                            {"action", "delta"}
                        }, false, 0L, true);
                    }

                    //Skip To Stage
                    if (PlatformConstants.GetConfig<MissionAppConfig>() != null)
                    {
                        // SkipToStage is read only when a MissionAppConfig exists; after a skip it
                        // is reset to 0 so the same skip does not repeat.
                        int skipToStageNum = (int)UserManager.Instance.User.GetResource("SkipToStage").Count;
                        if (skipToStageNum > 0)
                        {
                            StageManager.Instance.SkipToStage(skipToStageNum);
                            UserManager.Instance.User.SetResource("SkipToStage", 0);
                        }
                    }

                    // Only mods with a message are shown to the player, and only they trigger
                    // ReloadLobby.
                    if (!string.IsNullOrEmpty(userMod.Message))
                    {
                        ShowUserMod(userMod);
                        if (ReloadLobby != null)
                        {
                            ReloadLobby();
                        }
                    }
                }

                // Experiment overrides are applied even when TryExecuteMod returns false.
                if (userMod.Experiments != null)
                {
                    foreach (Experiment exp in userMod.Experiments)
                    {
                        UserManager.Instance.SetExperimentOverrideAdmin(exp.Name, exp.Value);
                    }
                }
            }
            catch (System.Exception ex)
            {
                Debug.LogError("Exception while retrieving usermod file from net:\n" + ex);
            }
        }

        // Sent after any user-mod experiment overrides, so the stats include them.
        StatsManager.Instance.SendExperimentStats();

        // Challenge config is fetched only until one load succeeds; the UserManager flag holds
        // across lobby visits.
        if (!UserManager.Instance.CrossVersionChallengesLoaded)
        {
            yield return StartCoroutine(LoadCrossVersionChallengesConfig());
        }

        if (UserManager.Instance.GetExperiment("XPromoLobby") != 0)
        {
            CrossPromotion promo = CrossPromotionManager.GetCrossPromotion();
            if (promo != null &&
                promo.Placements.ContainsKey(CrossPromotion.Placement.LobbyCard))
            {
                // request promo image
                CrossPromotionManager.GetCrossPromoImage(promo, CrossPromotion.Placement.LobbyCard,
                    (tk2dSpriteCollectionData promoSpriteData) =>
                    {
                        ShowPromoImage(promo, promoSpriteData);
                    });
            }
        }

        // The first lobby load fires the session_start ad hook; every later one fires
        // return_to_lobby.
        if (AdManager.Instance.LoadedLobbyOnce)
        {
            AdManager.Instance.TriggerAdHook("return_to_lobby");
        }
        else
        {
            AdManager.Instance.TriggerAdHook("session_start");
            AdManager.Instance.LoadedLobbyOnce = true;
        }

        AssetBundleManager.Instance.DownloadNewData();

        LoadCarousel();

        yield return StartCoroutine(MachineModifierManager.Instance.LoadFromWeb());
    }

    /// <summary>
    /// Loads challenges from disk, then from the web; the loaded flag is set only if the web config
    /// arrived, so a failure is retried on the next lobby visit.
    /// </summary>
    private IEnumerator LoadCrossVersionChallengesConfig()
    {
        ChallengeManager.Instance.LoadFromDisk();
        yield return StartCoroutine(ChallengeManager.Instance.LoadFromWeb());

        if (ChallengeManager.Instance.CrossVersionChallengesConfigLoaded)
        {
            OnCrossVersionChallengesConfigLoaded();
        }
    }
		
	private void OnCrossVersionChallengesConfigLoaded()
	{
		UserManager.Instance.CrossVersionChallengesLoaded = true;
	}

    public virtual void EmitCoinDoobers()
    {
    }

    public void CheckForConsecutiveDailyBonus()
    {
        // Dialogs can only be opened in lobbies. We don't want our lobby game state machine to be dependant on the lobby 
        // objects so we'll instead query on display logic.
        UILogic dialogLauncherParent = (UILogic)FindObjectOfType(typeof(UILogic));

        // Returns early if a DailyBonusDialog is open or queued, so the calls from Start and from
        // resume never stack two bonuses.
        List<DialogView> currentDialogs = dialogLauncherParent.DialogManager.GetCurrentDialogs();
        foreach(DialogView dialog in currentDialogs)
        {
            if(dialog is DailyBonusDialog)
            {
                return;
            }
        }

        Queue<DialogView> queuedDialogs = dialogLauncherParent.DialogManager.GetQueuedDialogs();
        foreach(DialogView dialog in queuedDialogs)
        {
            if(dialog is DailyBonusDialog)
            {
                return;
            }
        }


        
        // check existing date and convert to a local date if it exists
        DateTime? consecutiveDailyBonusGMTDate = UserManager.Instance.User.GetDate("ConsecutiveDailyBonusCollect");
        // A stored GMT collect date is converted once to a local date under a new key, and the GMT
        // entry is removed.
        if(consecutiveDailyBonusGMTDate != null)
        {
            // turn this date into a local one and save it off for future comparison, and remove the GMT date because it's irrelevant now
            DateTime consecutiveDailyBonusLocalDate = consecutiveDailyBonusGMTDate.Value.ToLocalTime();
            UserManager.Instance.User.Dates.Remove("ConsecutiveDailyBonusCollect");
            UserManager.Instance.User.SetDate("ConsecutiveDailyBonusLocal", consecutiveDailyBonusLocalDate);
        }
        
        // retrieve the current "streak" based on when this "consecutive daily bonus" was last claimed
        DateTime? consecutiveDailyBonusLocalDate2 = UserManager.Instance.User.GetDate("ConsecutiveDailyBonusLocal");
        DateTime now = DateTime.Now;
        int streak = 1;
        int displayStreak = 1;
        bool giveBonus = false;
        if(consecutiveDailyBonusLocalDate2 == null)
        {
            streak = 1;
            displayStreak = streak;
            giveBonus = true;
        }
        else
        {
            // More than 1 day since the last collect resets the streak to 1, and exactly 1 extends
            // it; 0 or less grants nothing. For example, a stored count of 4 gives a streak of 5;
            // a count of 7 shows 8 but the streak is capped at 5.
            int daysSinceLastBonus = Util.DaysSinceDate(consecutiveDailyBonusLocalDate2.Value);
            if(daysSinceLastBonus > 1)
            {
                streak = 1;
                displayStreak = streak;
                giveBonus = true;
                StatsManager.Instance.QuickEvent("DailyBonusStreakReset");
            }
            else if(daysSinceLastBonus == 1)
            {
                streak = Convert.ToInt32(UserManager.Instance.User.GetResource("ConsecutiveDailyBonus").Count + 1);
                displayStreak = streak;
                streak = Math.Min(streak, 5);
                giveBonus = true;
            }
        }

        // open consecutive bonus dialog if needed
        if(giveBonus)
        {
            // config is pulling from remote robot config or there is a game constant, default to the constant as a failsafe
            int streakMultiplier = 500;
            // The streak multiplier defaults to 500 unless a DailyBonusConfig supplies one.
            DailyBonusConfig dailyBonusConfig = PlatformConstants.GetConfig<DailyBonusConfig>();
            if(dailyBonusConfig != null)
            {
                streakMultiplier = dailyBonusConfig.StreakMultiplier;
            }

            DailyBonusDialog consecutiveDailyBonusDialog = dialogLauncherParent.DialogManager.CreateDialog<DailyBonusDialog>("DailyBonusDialog");

            VIPConfig vipConfig = PlatformConstants.GetConfig<VIPConfig>();
            // The player's VIP tier index picks the tier whose DailyBonusPercent sets the extra
            // share.
            VIPTier tier = vipConfig.Tiers[VIPUserEx.CalculateVIPTier(UserManager.Instance.User, vipConfig.Tiers)];
            // For example, a multiplier of 500 and a streak of 3 give a base of 1500; with a
            // DailyBonusPercent of 0.2, the VIP part rounds to 300, for a total of 1800.
            double baseCreditGrant = streakMultiplier * streak;
            double vipCreditGrant = Math.Round(baseCreditGrant * tier.DailyBonusPercent);
            double totalCreditGrant = baseCreditGrant + vipCreditGrant;

            StatsManager.Instance.LogEvent("DailyBonusStreakRewarded", new Dictionary<string, object> {
                {"streak", displayStreak},
                {"multiplier", streak},
                {"total", totalCreditGrant}
            });

            consecutiveDailyBonusDialog.Init(displayStreak, streakMultiplier, streak, vipCreditGrant, totalCreditGrant);

            dialogLauncherParent.DialogManager.Queue(consecutiveDailyBonusDialog);

            // Credits, the uncapped display streak and the collect time are written only when the
            // dialog closes. The time stored is the one captured when the check ran.
            consecutiveDailyBonusDialog.OnClose += () => {
                EmitCoinDoobers();

                // these credits are not dependant upon the credit setting
                UserManager.Instance.User.Credits += totalCreditGrant;
                UserManager.Instance.User.GetResource("ConsecutiveDailyBonus").Count = displayStreak;
                UserManager.Instance.User.SetDate("ConsecutiveDailyBonusLocal", now);

                // Append Heartbeat Stats
                StatsManager.Instance.AppendHeartbeatStatsData("Inflow", "dailyStreak", totalCreditGrant);

                // Saved at once, so the grant and new streak survive an immediate quit.
                UserManager.Instance.Save(true);
            };
        }
    }

    public virtual void StopMusic() { }

    public virtual void StartMusic() { }

    public virtual void PauseCreditView() { }

    public virtual void StartCreditView() { }

    public virtual void HideSweepstakesDoggler() { }

    protected virtual void LoadCarousel()
    {
    }

    public virtual void UpdateCardDownloadStatus(string machineName)
    {

    }

    /// <summary>
    /// Rotates a featured machine. A day counter rises each time at least one day has passed since
    /// the stored date, and when it exceeds 2 a new unseen machine is chosen and put first in
    /// FeaturedMachines. For example, three day-crossings trigger one rotation.
    /// </summary>
    private void UpdateFeaturedMachine()
    {
        DateTime? FeaturedMachineDate = UserManager.Instance.User.GetDate("FeaturedMachine");
        List<LobbyItem> lobbyItems = ConfigManager.Instance.LobbyLayout;

        List<VIPLoungeConfig> vipConfigs = UserManager.Instance.User.LastBundleConfig.VIPLoungeConfigs;

        // With no stored date or an empty list, the date and counter are reset, and a new pick is
        // appended at the end of the list.
        if (FeaturedMachineDate == null || UserManager.Instance.User.FeaturedMachines.Count == 0)
        {
            UserManager.Instance.User.SetDate("FeaturedMachine", DateTime.Now);
            UserManager.Instance.User.GetResource("FeaturedMachineDays").Count = 0;
            LobbyItem lobbyItem = SelectNewFeaturedMachine(lobbyItems);
            if (lobbyItem != null)
            {
                UserManager.Instance.User.FeaturedMachines.Add(lobbyItem.Name);
            }
        }
        else
        {
            int daysSinceLastBonus = Util.DaysSinceDate(FeaturedMachineDate.Value);

            if (daysSinceLastBonus >= 1)
            {
                UserManager.Instance.User.GetResource("FeaturedMachineDays").Count += 1;
                UserManager.Instance.User.SetDate("FeaturedMachine", DateTime.Now);

                if (UserManager.Instance.User.GetResource("FeaturedMachineDays").Count > 2)
                {
                    UserManager.Instance.User.GetResource("FeaturedMachineDays").Count = 0;
                    LobbyItem lobbyItem = SelectNewFeaturedMachine(lobbyItems);
                    if (lobbyItem != null)
                    {
                        string machineName = lobbyItem.Name;
                        UserManager.Instance.User.FeaturedMachines.Insert(0, machineName);

                        // Inserting at the front and dropping index 10 keeps the ten most recent
                        // picks.
                        if (UserManager.Instance.User.FeaturedMachines.Count > 10)
                        {
                            UserManager.Instance.User.FeaturedMachines.RemoveAt(10);
                        }

                        // If the lobby page's featured cards exist, they are refreshed now: a
                        // Single card shows the pointer and single card, and a Tall card shows
                        // only the tall card.
                        if (LobbyPage.FeaturedPointer != null && LobbyPage.FeaturedPointer.gameObject != null)
                        {
                            BundleDescription bundle = ConfigManager.Instance.Bundles.FirstOrDefault(b => b.Name == machineName);

                            if (bundle != null)
                            {
                                switch (lobbyItem.Size)
                                {
                                    case CardSize.Single:
                                        LobbyPage.FeaturedPointer.gameObject.SetActive(true);
                                        LobbyPage.FeaturedCardSingle.gameObject.SetActive(true);
                                        LobbyPage.FeaturedCardTall.gameObject.SetActive(false);

                                        LobbyPage.FeaturedPointer.Populate(bundle, lobbyItem, false, LobbyCard.CardState.FeaturedPointer);
                                        LobbyPage.FeaturedCardSingle.Populate(bundle, lobbyItem, false, LobbyCard.CardState.Featured);
                                        break;

                                    case CardSize.Tall:
                                        LobbyPage.FeaturedPointer.gameObject.SetActive(false);
                                        LobbyPage.FeaturedCardSingle.gameObject.SetActive(false);
                                        LobbyPage.FeaturedCardTall.gameObject.SetActive(true);

                                        LobbyPage.FeaturedCardTall.Populate(bundle, lobbyItem, false, LobbyCard.CardState.Featured);
                                        break;
                                }


                            }
                        }
                    }
                }
            }
        }

        // If the newest featured name is in neither the lobby layout nor the VIP lounge configs, a
        // fresh machine is picked as a fallback.
        LobbyItem lastUnlockedItem = lobbyItems.FirstOrDefault(b => b.Name == UserManager.Instance.User.FeaturedMachines[0]);

        if (lastUnlockedItem == null)
        {
            VIPLoungeConfig lastVIPItem = vipConfigs.FirstOrDefault(b => b.MachineName == UserManager.Instance.User.FeaturedMachines[0]);

            if (lastVIPItem == null)
            {

                //Backup Failsafe
                UserManager.Instance.User.SetDate("FeaturedMachine", DateTime.Now);
                UserManager.Instance.User.GetResource("FeaturedMachineDays").Count = 0;
                LobbyItem lobbyItem = SelectNewFeaturedMachine(lobbyItems);
                if (lobbyItem != null)
                {
                    UserManager.Instance.User.FeaturedMachines.Insert(0, lobbyItem.Name);

                    if (UserManager.Instance.User.FeaturedMachines.Count > 10)
                    {
                        UserManager.Instance.User.FeaturedMachines.RemoveAt(10);
                    }
                }
            }
        }
    }

    private LobbyItem SelectNewFeaturedMachine(List<LobbyItem> lobby)
    {
        // Candidates are lobby items not in FeaturedMachines and without ComingSoon in the name;
        // since the list keeps ten names, older picks become eligible again.
        List<LobbyItem> unseenMachines = lobby.Where(item => !UserManager.Instance.User.FeaturedMachines.Contains(item.Name) && !item.Name.Contains("ComingSoon")).ToList();

        System.Random rand = new System.Random();

        if (unseenMachines.Count > 0)
        {
            // The pick is uniformly random; null means no candidate, and callers then add nothing.
            return unseenMachines[rand.Next(unseenMachines.Count)];
        }

        return null;
    }
}
