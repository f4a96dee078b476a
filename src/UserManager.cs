using System;
using System.Net.NetworkInformation;

#if (UNITY_ANDROID || UNITY_IPHONE)
#endif
using System.Security.Cryptography;
using System.Text;
using System.Linq;
using MiniJSON;
using System.IO;
using Engine;
using Facebook.Unity;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UserManager {
    // The values of the "BigHit_Tournaments", "TournamentsV2" and "BetMultiplierUI" experiments.
    public enum TournamentsScale { Default, BigHit }
    public enum TournamentsVersion { V1, V2 }
    public enum MultiplierUIScale { Default, Multipliers }

    public static string FAN_PAGE_ID = "YOUR_FAN_PAGE_ID";

    public bool LoadFailed;
    public bool FacebookReady;

    public System.Action  OnFBInitialized;

    public bool CrossVersionChallengesLoaded;

    public bool UserLoaded { get; private set; }

    public bool SeenPromoDialogInSession;

    private static UserManager instance;
    private readonly Queue<Action> DelayedActions = new Queue<Action>();

    public static IPersistence[] Persistence;

    public bool UpdatedThisSession { get; set; }

    public List<string> MachinesPlayedThisSession { get; set; }

    public RemoteSeedConfig SeedConfig { get; set; }

    public string LastMachineSpunInSession { get; set; }

    public double SessionStartingCredits { get; set; }

    public Dictionary<string, bool> LastLobbyStatus { get; set; }

    public double ExpMultiplierOverride = Double.NaN;

    private const string TrackedPurchasePrefix = "TrackedPurchase_";
    private HashSet<string> TrackedPurchasePackages;

    // Experiments is the current experiment profile for the local user.
    // It includes resolved state for the current conditions (whitelist and
    // holdouts)
    public Dictionary<string, ExperimentData> Experiments = new Dictionary<string, ExperimentData>();

    private UserManager() {
        MachinesPlayedThisSession = new List<string>();
        Persistence = PlatformConstants.Persistence;
        LastLobbyStatus = new Dictionary<string, bool>();
        if (Persistence == null || Persistence.Length == 0) {
            throw new InvalidOperationException(
                "UserManager.Persistence not set to a valid IPersistence implementation. Try LocalFilePersistence.");
        }
    }

    public void CheckAndRunDelayedActions() {
        if (DelayedActions != null && DelayedActions.Count > 0) {
            lock (DelayedActions) {
                DelayedActions.Dequeue()();
            }
        }
    }

    public Engine.User User {
        get;
        set;
    }
    
    public bool CanUpgradeSymbol(Engine.Symbol symbol, Engine.SlotConfig config, bool purchaseAttempt = false) {
        int curLevel = (int)instance.User.GetResource(config.Name + symbol.Name).Count;
        List<int> upgradeCosts = config.SymbolUpgradeCosts;

        if (curLevel + 1 < upgradeCosts.Count && instance.User.GetResource("UpgradeTokens").Count >= upgradeCosts[curLevel]) {
            return true;
        }

        if (purchaseAttempt) {
            int purchaseCost = -1;

            if (curLevel + 1 < upgradeCosts.Count) {
                purchaseCost = upgradeCosts[curLevel];
            }

            StatsManager.Instance.LogEvent("outOfUpgradeTokens", new Dictionary<string, object>() {
                { "current_wallet", Instance.User.GetResource("UpgradeTokens").Count },
                { "attempted_spend_amount", purchaseCost }
            }, false, 0, false);
        }

        return false;
    }

    public void UpgradeSymbol(Engine.Symbol symbol, Engine.SlotConfig config, string source) {
        int curLevel = (int)instance.User.GetResource(config.Name + symbol.Name).Count;
        List<int> upgradeCosts = config.SymbolUpgradeCosts;

        if (CanUpgradeSymbol(symbol, config) == true) {
            Instance.User.GetResource(config.Name + symbol.Name).Count++;
            instance.User.GetResource("UpgradeTokens").Count -= upgradeCosts[curLevel];
            HourlyMachineSpecificUI machineSpecificUI = UnityEngine.Object.FindObjectOfType<HourlyMachineSpecificUI>();
            if (machineSpecificUI != null && machineSpecificUI.UpgradeResource != null ) {
                machineSpecificUI.UpgradeResource.text = instance.User.GetResource("UpgradeTokens").Count.ToString();
            }
            StatsManager.Instance.LogEvent("upgradeSymbol", new Dictionary<string, object>() {
                {"symbol", symbol.Name},
                {"symbol_level", Instance.User.GetResource(config.Name + symbol.Name).Count},
                {"upgrade_cost", upgradeCosts[curLevel]},
                {"upgrade_tokens", instance.User.GetResource("UpgradeTokens").Count},
                {"dialog", source}
            }, false, 0, true);
        }
    }

    public void SetUpgradedSymbolAsset( Engine.Symbol symbol, tk2dBaseSprite symbolPic, tk2dSpriteCollectionData artset, string machineName) {
        string fullart = symbol.ArtAsset;
        if (Instance.User.GetResource(machineName + symbol.Name).Count > 0) {
            fullart = fullart + "_" + Instance.User.GetResource(machineName + symbol.Name).Count;
        }
        symbolPic.SetSprite( artset,(artset.GetSpriteIdByName(fullart) != 0) ? fullart : symbol.ArtAsset);
    }

    public void UpdateTrackedPurchasePackages(string packagePurchased) {
        if (TrackedPurchasePackages == null) {
            InitTrackedPurchases();
        }

        string fullpackage = TrackedPurchasePrefix + packagePurchased;

        foreach (string package in TrackedPurchasePackages) {
            if (package == fullpackage) {
                // reset the counter for the just purchased package
                User.SetResource(fullpackage, 0);
            } else {
                // increment the counter for the package indicating when it was
                // last purchased.
                User.UpdateResource(new Resource() {
                    Name = package,
                    Count = 1
                });
            }

        }
    }

    public void RegisterTrackedPurchase(string packageName) {
        if (TrackedPurchasePackages == null) {
            InitTrackedPurchases();
        }

        string fullname = TrackedPurchasePrefix + packageName;

        // create the resource and start counting from 0.
        if (!TrackedPurchasePackages.Contains(fullname)) {
            User.SetResource(fullname, 0);
            TrackedPurchasePackages.Add(fullname);
        }
    }

    public MachineMasteryLevel GetMasteryLevelForMachine(string name) {
        List<MachineMastery> masterySettings = ConfigManager.Instance.GetMachineMasterySettings();
        LobbyItem lobbyItem = ConfigManager.Instance.LobbyLayout.FirstOrDefault(s => s.Name == name);

        string masterySettingName = lobbyItem.MasterySettingName;
        if (masterySettingName == null) {
            throw new Exception("machine name: " + name + " does not have a Mastery keyword to indicate what progression to use.  Please put it in there!");
        }

        MachineMastery chosenMasterySettings = masterySettings.FirstOrDefault(s => s.Name == masterySettingName);
        if (chosenMasterySettings == null) {
            throw new Exception("mastery setting name: " + masterySettingName + " does not have a Mastery config to indicate what progression to use.  Please put it in there!");
        }

        MachineMasteryLevelSettings chosenMachineMasterySettings = null;
        double progression = this.GetHighestWinForMachine(name);
        for (int i = 0; i < chosenMasterySettings.MasterySettings.Count; i++) {
            MachineMasteryLevelSettings mastery = chosenMasterySettings.MasterySettings[i];
            MachineMasteryLevelSettings nextMyst = null;
            if (i < chosenMasterySettings.MasterySettings.Count - 1) {
                nextMyst = chosenMasterySettings.MasterySettings[i+1];

            }
            List<double> milestonesCompleted = mastery.Thresholds.Where(s => s <= progression).ToList();
            if (milestonesCompleted.Count != mastery.Thresholds.Count) {
                return new MachineMasteryLevel() { 
                                                    Level = milestonesCompleted.Count, 
                                                    Name = mastery.LevelName, 
                                                    Thresholds = mastery.Thresholds,
                                                    NextLevel = nextMyst,
                };
            }
            chosenMachineMasterySettings = mastery;
        }

        if (chosenMachineMasterySettings == null) {
            throw new Exception("Could not find minimum msatery level!  Code is broken.");
        }

        return new MachineMasteryLevel() { 
                                            Level = chosenMachineMasterySettings.Thresholds.Count, 
                                            Name = chosenMachineMasterySettings.LevelName, 
                                            Thresholds = chosenMachineMasterySettings.Thresholds,
                                            NextLevel=null,
                                            
        };
    }

    public double GetHighestWinForMachine(string name) {
        if (User.GetResource(name + "_highscore").Count > 0) {
            return User.GetResource(name + "_highscore").Count;
        }
        return 0;
    }

    public bool WinUpdatesBiggestWinForMachineMastery(string name, double credits) {
        double param = User.GetResource(name + "_highscore").Count;
        if (param <= credits && credits > 0) {
            User.SetResource(name + "_highscore", credits);
            return true;
        }
        return false;
    }

    public int PurchasesSincePurchase(string packageName) {


        if (TrackedPurchasePackages == null) {
            InitTrackedPurchases();
        }

        string fullname = TrackedPurchasePrefix + packageName;

        // create the resource and start counting from 0.
        if (!TrackedPurchasePackages.Contains(fullname)) {
            User.SetResource(fullname, 0);
            TrackedPurchasePackages.Add(fullname);
        }

        return (int)User.GetResource(fullname).Count;

    }

    private void InitTrackedPurchases() {
        TrackedPurchasePackages = new HashSet<string>();

        foreach (KeyValuePair<string, Resource> pair in User.Resources) {
            if (pair.Key.Contains(TrackedPurchasePrefix)) {
                TrackedPurchasePackages.Add(pair.Key);
            }
        }
    }

    public IEnumerator Initialize() {
        {
            if (!string.IsNullOrEmpty(PlatformConstants.FACEBOOK_APP_ID)) {
                bool waitingForFBAuth = true;
                FB.Init(PlatformConstants.FACEBOOK_APP_ID, true, true, true, true, true, "en_US", null, null, () => {
                    waitingForFBAuth = false;
                    if( OnFBInitialized != null )
                    {
                        OnFBInitialized();
                        OnFBInitialized = null;
                    }
                    AddDelayedAction(() => {
                        FB.ActivateApp();
                    });
                });
                while (waitingForFBAuth) {
                    yield return null;
                }
            }
        }
        // load the user from save files
        bool gotUser = false;
        Persistence[0].LoadUser((Engine.User user) => {
            User = user;
            gotUser = true;
        });
        // wait for the callback to be done.
        while (!gotUser) {
            yield return null;
        }

        if (User == null) {
            NewUser();
        }

        EnsureSetup(User);


        //if the user needs to be updated...
        if (User.CurrentVersion == null || User.CurrentVersion != PlatformConstants.GAME_VERSION) {
            if (User.CurrentVersion != null) {
                //sets a bool for use later...
                UpdatedThisSession = true;
            }


            // records the fact that the user's game has been updated.
            User.CurrentVersion = PlatformConstants.GAME_VERSION;

            // deletes the cache when a new version of the game is launched.
            Caching.CleanCache();

        }

        IncentiveManager.Instance.Init(User);
        LastVipTier = VIPUserEx.CalculateVIPTier(User);
        SessionStartingCredits = User.Credits;
        UpdateGameVolume();
        CheckForHaxeSave(User);
        UserLoaded = true;
    }

    void CheckForHaxeSave(User user) {
        // do version check for haxe migration.
        if (PlatformConstants.APP_PREFIX != "trd") {
            return;
        }

        if (user.HasFlag("MigratedFromHaxe")) {
            return;
        }
        // well, just set a flag if there's no file. No sense checking the next time.
        string haxeSaveFile = Application.persistentDataPath + "/User.json";
        if (!File.Exists(haxeSaveFile)) {
            user.SetFlag("MigratedFromHaxe");
            return;
        }

        var json = File.ReadAllText(haxeSaveFile);
        var pairs = Json.Deserialize(json) as Dictionary<string, object>;
        if (pairs == null) {
            Debug.LogError("Cannot deserialize Haxe user Json");
            return;
        }
        try {
            // Resources
            var resources = pairs ["resources"] as Dictionary<string, object>;
            if (resources == null) {
                return;
            }
            user.UserID = pairs ["id"]as string;
            user.Credits = Convert.ToDouble(resources ["credits"]);
            user.SetResource("VIPPoints", Convert.ToDouble(resources ["VIPPoints"]));
            user.Exp = Convert.ToDouble(resources ["exp"]);
            user.UpdateLevel();
            user.HighestGrantedLevel = user.Level.LevelNum;

            var ints = pairs ["ints"] as Dictionary<string, object>;
            if (ints != null && ints.ContainsKey("ConsecutiveDailyBonus")) {
                user.SetResource("ConsecutiveDailyBonus", Convert.ToDouble(ints ["ConsecutiveDailyBonus"]));
            }

            // Stats
            var stats = user.Stats;
            var flags = pairs.ContainsKey("flags") ? pairs ["flags"] as Dictionary<string, object> : null;
            if (flags != null) {
                stats.PayerStatus = flags.ContainsKey("isPayer") && Convert.ToBoolean(flags ["isPayer"]);
                user.IsFBUser = flags.ContainsKey("isFacebookUser") && Convert.ToBoolean(flags ["isFacebookUser"]);
            }

            var timestamps = pairs.ContainsKey("timestamps") ? pairs ["timestamps"] as Dictionary<string, object> : null;
            if (timestamps != null) {
                if (timestamps.ContainsKey("installTime")) {
                    stats.InstallDate = Util.FromUnixTimestamp(Convert.ToDouble(timestamps ["installTime"]), DateTimeKind.Utc);
                }
                if (timestamps.ContainsKey("lastPlayed")) {
                    stats.LastPlayed = Util.FromUnixTimestamp(Convert.ToDouble(timestamps ["lastPlayed"]), DateTimeKind.Utc);
                }

                if (timestamps.ContainsKey("lastPurchased")) {
                    stats.LastPurchase = Util.FromUnixTimestamp(Convert.ToDouble(timestamps ["lastPurchased"]), DateTimeKind.Utc);
                }
                if (timestamps.ContainsKey("hourlyBonus")) {
                    user.LastCollection = Util.FromUnixTimestamp(Convert.ToDouble(timestamps ["hourlyBonus"]), DateTimeKind.Local);
                }
                if (timestamps.ContainsKey("dailyConsecutiveBonus")) {
                    if (user.Dates.ContainsKey("ConsecutiveDailyBonusCollect")) {
                        user.Dates.Remove("ConsecutiveDailyBonusCollect");
                    }
                    user.SetDate("ConsecutiveDailyBonusLocal", Util.FromUnixTimestamp(Convert.ToDouble(timestamps ["dailyConsecutiveBonus"]), DateTimeKind.Local));
                }
            }
            user.SetFlag("MigratedFromHaxe");
            Save();
        } catch (Exception e) {
            Debug.LogError(e.Message);
            // What was read before the bad value stays: a retry would read the same file again over the player's progress.
            user.SetFlag("MigratedFromHaxe");
        }
    }

    public IEnumerator TryFacebookPersistenceSync() {
        if (!FB.IsInitialized) {
            yield break;
        }
        if (User == null || !User.IsFBUser) {
            yield break;
        }
        // ask to log in
        if (!FB.IsLoggedIn) {
            var loggingIn = true;
            FB.LogInWithReadPermissions(new List<string>() {
                "user_friends",
                "email"
            }, (ILoginResult result) => loggingIn = false);
            while (loggingIn) {
                yield return null;
            }
            // Exit if the user denies login
            if (!FB.IsLoggedIn) {
                yield break;
            }
        }
        // Try load from talvirio
        var talvirio = new TalvirioPersistence();
        bool loadingUser = true;
        User remoteUser = null;
        talvirio.LoadUser((User u) => { loadingUser = false; remoteUser = u; });
        while (loadingUser) {
            yield return null;
        }
        if (remoteUser == null) {
            yield break;
        }

        // Add talvirio as a persistence backend
        var waysToSave = Persistence.ToList();
        waysToSave.Add(talvirio);
        Persistence = waysToSave.ToArray();
    }

    // delayed actions are called right at the beginning of the next update
    public void AddDelayedAction(System.Action action) {
        lock (DelayedActions) {
            DelayedActions.Enqueue(action);
        }
    }

    public int CalculateVariant(string experimentName, int variants, string salt = "") {
        ExperimentData newExperiment = new ExperimentData { Name = experimentName, Value = variants, Salt = salt };
        return CalculateVariant(newExperiment, User.UserID);
    }

    public static int CalculateVariant(ExperimentData experiment, string userId) {
        string hashHelper = 
            string.IsNullOrEmpty(experiment.Salt)
            ? userId + experiment.Name
            : userId + experiment.Name + experiment.Salt;

        if (string.IsNullOrEmpty(experiment.HashMethod)) {
            byte[] hash = Util.HashString(hashHelper);
            long bucket = Util.ModBytes(hash, (uint)experiment.Value);

            return (int)bucket;
        } else {
            int seed = hashHelper.GetHashCode();
            if (seed < 0) {
                seed = -seed;
            }

            System.Random random = new System.Random(seed);
            int result = random.Next(experiment.Value);
            return result;
        }
    }

    public bool StrictPurchaseGranting() {
        int strictPurchaseGranting = GetExperiment("StrictPurchaseGranting");
        return User.HasFlag("HasEverFailedPurchase") && strictPurchaseGranting == 1;
    }

    public void MarkInvalidPurchase() {
        User.SetFlag("HasEverFailedPurchase");
    }

    public void SetExperimentValues(List<ExperimentData> experiments) {
        HashSet<string> installExperimentNames = new HashSet<string>();

        if (User.HasString("NewUserExperimentWhitelist")) {
            // We've already received new experiments and saved them, load that
            // list for Install_Only enforcement.
            string previousWhitelist = User.GetString("NewUserExperimentWhitelist");
            installExperimentNames = new HashSet<string>(previousWhitelist.Split(','));
        }

        // This user is still brand new, update their whitelist
        if (GetPlayerTenureDays() < 1) {
            foreach(ExperimentData experiment in experiments) {
                if (experiment.InstallOnly && !installExperimentNames.Contains(experiment.Name)) {
                    installExperimentNames.Add(experiment.Name);
                }
            }

            User.SetString("NewUserExperimentWhitelist", string.Join(",", installExperimentNames.ToArray()));
        }

        bool isInHoldout = false;
        {
            var holdoutExperiment = experiments.Find(e => e.Name == "Holdout_Features");
            if (holdoutExperiment != null) {
                isInHoldout = CalculateVariant(holdoutExperiment, User.UserID) == 1;
            }
        }        

        foreach (var experimentData in experiments) {
            // Filter excluded experiments
            if (experimentData.InstallOnly && !installExperimentNames.Contains(experimentData.Name)) {
                continue;
            }

            if (!experimentData.AllowHoldout && experimentData.Name != "Holdout_Features" && isInHoldout) {
                continue;
            }

            ExperimentData experiment = new ExperimentData {
                HashMethod = experimentData.HashMethod,
                Name = experimentData.Name,
                Salt = experimentData.Salt,
                Type = experimentData.Type,
                Value = experimentData.Value,
            };

            // Check for and normalize overrides
            string experimentOverrideKey = "ExperimentOverride_" + experiment.Name;
            if (this.User.Resources.ContainsKey(experimentOverrideKey) || experimentData.Type == "Split") {
                experiment = new ExperimentData {
                    Name = experimentData.Name,
                    Type = "NotSplit",
                    Value = (this.User.Resources.ContainsKey(experimentOverrideKey) ?
                        (int)User.GetResource(experimentOverrideKey).Count:
                        CalculateVariant(experimentData, this.User.UserID))
                };
            }

            this.Experiments[experimentData.Name] = experiment;
        }
    }

    public void SetExperimentOverrideAdmin(string key, int variant) {
        ExperimentData experiment;
        this.Experiments.TryGetValue(key, out experiment);
        if (experiment == null) {
            this.Experiments.Add(key, new ExperimentData {
                Name = key,
                Type = "NotSplit",
                Value = variant
            });
        } else {
            experiment.Value = variant;
            experiment.Type = "NotSplit";
        }

        User.SetResource("ExperimentOverride_" + key, variant);
    }

    public int GetExperiment(string key) {
        if (Experiments == null || !Experiments.ContainsKey(key)) {
            return 0;
        }

        if ((key == "Levels" || key == "PlayerStartingCredits") && ConfigManager.Instance.MasterEconomyExperiment != null) {
            int newVariant = GetExperiment(ConfigManager.Instance.MasterEconomyExperiment);
            
            //This must be run at the very beginning before any lobby item is created,
            //Because it will cause machine data to be supplied by the wrong experimental settings!
            //Temporary for debugging: Recalculates machine data for experimental groups as they load
            GameConfig.Instance.SetLevelVariant(newVariant);

            CheckPlayerLevelFallback();

            return newVariant;
        }

        var experimentData = this.Experiments[key];
        return experimentData.Value;
    }

    public bool HasExperiment(string key) {
        return Experiments != null && Experiments.ContainsKey(key);
    }

    public List<string> GetAllExperimentNames() {
        return Experiments.Keys.ToList();
    }

    public static UserManager Instance {
        get {
            if (instance == null) {
                instance = new UserManager();
            }
            return instance;
        }
    }

    public bool HasSeenLevelupSale { get; set; }

    public double SetBet(double bet) {
        User.BetAmount = bet;
        return User.BetAmount;
    }

    public double GetDefaultBet(SlotConfig config) {
        int levelNum = Instance.User.Level.LevelNum;
        int closestIndex = 0;
        var betsForLevel = Util.GetBets(levelNum, config);

        if (MissionManager.Instance.ActiveMission != null) {
            return betsForLevel[betsForLevel.Count / 2].BetAmount;
        }
        MissionAppConfig appConfig = PlatformConstants.GetConfig<MissionAppConfig>();

        if (levelNum < 5 && (appConfig == null || !appConfig.DisableLeveling)) {
            return betsForLevel[closestIndex].BetAmount;
        }
        closestIndex = 0;
        double credits = User.Credits;
        double targetBet = credits*0.06;
        double closestResult = Math.Abs(targetBet-betsForLevel[0].BetAmount);
        for (int i = 0; i < betsForLevel.Count; i++) {
            double betResult = Math.Abs(targetBet-betsForLevel[i].BetAmount);
            if (betResult < closestResult) {
                closestIndex = i;
                closestResult = betResult;
            }
        }
        return betsForLevel[closestIndex].BetAmount;
    }

    public void Save(bool instant = true) {
        if (User == null) {
            return;
        }

        foreach (var p in Persistence) {
            p.SaveUser(User);
        }
    }

    private Dictionary<string,double> StartingResources = new Dictionary<string, double>();

    public void SetStartingResources(List<object> startingResourcesConfig) {
        foreach (var obj in startingResourcesConfig) {
            var res = obj as Dictionary<string,object>;

            this.StartingResources[res ["Name"] as string] = Convert.ToInt32(res ["Value"]);
        }

        if (this.SetNewUserResources) {
            AssignStartingResourceValues();
        }
        this.SetNewUserResources = false;
    }

    private void AssignStartingResourceValues() {
        foreach (var name in this.StartingResources.Keys) {
            User.SetResource(name, this.StartingResources[name]);
        }
    }

    public void UpdateUserWithConfigData() {
        SetStartingCredits();

        if (User.HasFlag("SetupNewUser")) {
            if (GetExperiment("DefaultMusicOff") == 1) {
                Instance.User.MuteAll = true;
                Instance.UpdateGameVolume();
                LobbyOrthoLogic logic = UnityEngine.Object.FindObjectOfType<LobbyOrthoLogic>();
                logic.OnMusicToggled();
            }
            User.UnsetFlag("SetupNewUser");
        }
    }

    public void SetStartingCredits() {
        double startingCreditsToSet = PlatformConstants.StartingCredits;
        if (User.HasFlag("SetStartingCredits") && ConfigManager.Instance.StartingCreditsVariant != null) {
            var index = GetExperiment ("PlayerStartingCredits");
            User.Credits = ConfigManager.Instance.StartingCreditsVariant [ index ];
            User.UnsetFlag("SetStartingCredits");
        } 
        else if (User.HasFlag("SetStartingCredits") && GetExperiment("BigHit_StartingCredits") > 0) {
            var stratrInt = GetExperiment("BigHit_StartingCredits");
            if (stratrInt == 1) {
                startingCreditsToSet = 1000000.0;
            } 
            else if (stratrInt == 2) {
                startingCreditsToSet = 2000000.0;
            }
            User.Credits = startingCreditsToSet;
            User.UnsetFlag("SetStartingCredits");
        }

    }

    public void NewUser() {
		
        User = new Engine.User() {
            Credits = PlatformConstants.StartingCredits
        };

        // mark this user for default resource load
        SetNewUserResources = true;
        AssignStartingResourceValues();
        var custom_start = PlatformConstants.GetConfig<StartingCreditConfig>();
        if (custom_start != null && custom_start.CreditAmount != null) {
            var randomnumber = UnityEngine.Random.Range(0, custom_start.CreditAmount.Count + 1);
            if (randomnumber > 0) {
                User.Credits = custom_start.CreditAmount[randomnumber - 1];
            }
        }
        EnsureSetup(User);
        User.SetupNewUser();
        IncentiveManager.Instance.Init(User);
        IncentiveManager.Instance.BuildInstallIncentives();
        User.SetFlag("IncentivesCleaned");
        User.SetFlag("SetStartingCredits");
        User.SetFlag("SetupNewUser");
    }

    public static void EnsureSetup(User user) {
        string deviceID = RocketAmplitude.Instance.getDeviceId();

        // For whatever reason, there have been some users that have ended up with
        // a device ID that is 00000000-0000-0000-0000-000000000000. This just
        // doesn't make sense, so I will detect it and generate a new device ID.
        if (string.IsNullOrEmpty(deviceID) || Util.Sanitize(deviceID) == Util.Sanitize("00000000-0000-0000-0000-000000000000")) {
            deviceID = Guid.NewGuid().ToString();
        }

        user.EnsureSetup(deviceID);

    }

    public void SetLevelToBefore(int levelNum) {
        User.HighestGrantedLevel = levelNum - 1;
        User.Exp = GameConfig.Instance.Levels[levelNum - 1].RequiredExp - 1; //-1 to force it to levelup
    }

    public void ResetBonuses(SlotConfig config = null, List<MachineConfig> secondaryConfigs = null) {
        User.GetResource("Bonus").Count = 0;
        User.GetResource("FreeSpin").Count = 0;

        if (config != null && config.BetResource != "Credits") {
            User.GetResource(config.BetResource).Count = 0;
        }
        if (secondaryConfigs != null) {
            foreach (var mc in secondaryConfigs) {
                if (mc.BetResource != "Credits") {
                    User.SetResource(mc.BetResource, 0);
                }
            }
        }
    }

    public void ResetWheelHelperResources() {
        User.SetResource(MegaWheelConfig.WHEEL_MULTIPLIER_RESOURCE_NAME, 0);
        User.SetResource(MegaWheelConfig.WHEEL_TOTAL_SPIN_RESOURCE_NAME, 0);
    }

    /* =============
     * Error Reporting
     * =============
     */

    public string GenerateDataHash(PurchaseFailedPayload paymentData) {
        string returnString = string.Empty;

        if (paymentData != null) {
            returnString += "Payment Package:" + paymentData.PackageName + "----";
            returnString += "Payment Time:" + paymentData.PurchaseTime + "----";
            returnString += "Payment Timezone:" + paymentData.TimeZone + "----";
        }

        returnString += "Level:" + User.Level.LevelNum + "----";
        returnString += "GameVersion:" + PlatformConstants.GAME_VERSION + "----";
        returnString += "OS:" + SystemInfo.operatingSystem + "----";
        returnString += "DeviceModel:" + SystemInfo.deviceModel + "----";
        returnString += "DeviceName:" + SystemInfo.deviceName + "----";
        returnString += "DeviceType:" + SystemInfo.deviceType + "----";
        returnString += "DeviceID:" + RocketAmplitude.Instance.getDeviceId() + "----";
        if (PushHandler.Instance != null && !string.IsNullOrEmpty (PushHandler.Instance.DeviceToken)) {
            returnString += "PushToken:" + PushHandler.Instance.DeviceToken + "----";
        }
        returnString += "Mem:" + SystemInfo.graphicsMemorySize + "/" + SystemInfo.systemMemorySize + "/" + SystemInfo.maxTextureSize + "----";
        returnString += "PayerStatus:" + User.Stats.PayerStatus + "----";
        returnString += "TotalPurchased:" + User.Stats.SumPurchases + "----";

        foreach (KeyValuePair<string,Resource> pair in User.Resources) {
            if (pair.Value.Name != "WinPoints" && pair.Value.Count != 0) {
                returnString += pair.Value.Name + ":" + pair.Value.Count + "----" ;
            }
        }

        var plainTextBytes = Encoding.UTF8.GetBytes (returnString);
        string encodedString = Convert.ToBase64String (plainTextBytes);
        return encodedString;
    }

    public void InvokeMatchingEmail() {
        string subject = "subject=VIP%20Matching%20-%20" + User.UserID;
        string body = "&body=[Please%20attach%20a%20screenshot%20of%20the%20game%20you%20would%20like%20us%20to%20match%20to%20this%20email." +
            "%0D%0A" +
            "------------------%0D%0A";

        if (User.Stats.PayerStatus) {
            body += "adbdb696ps++%20%0D%0A";
        }

        string fullEmail = "mailto:" + PlatformConstants.SUPPORT_EMAIL + "?" + subject + body + User.UserID + "%0D%0A" + GenerateDataHash(null) + "%0D%0A%0D%0A";
        Util.OpenURL(fullEmail);
    }

    public void InvokeSupportEmail(string source, PurchaseFailedPayload purchaseData = null) {
        string subject = "subject=In%20Game%20Support%20Request%20-%20" + source + "%20-%20" + PlatformConstants.STATS_GAME_VERSION + "%20-%20" + User.UserID;
        string body = "&body=[Please%20Describe%20what%20is%20happening%20here]%0D%0A%0D%0A%0D%0A%0D%0A" +
            "Please%20leave%20the%20following%20information%20intact%20as%20it%20helps%20us%20diagnose%20your%20issue%0D%0A" +
            "------------------%0D%0A";

        if (purchaseData != null) {
            body += "%20Rocket_Games_Purchase_Support_DO_NOT_DELETE%20%0D%0A";
        }

        if (User.Stats.PayerStatus) {
            body += "adbdb696ps++%20%0D%0A";
        }

        string emailTo = PlatformConstants.SUPPORT_EMAIL;
        if (VIPUserEx.CalculateVIPTier(User, PlatformConstants.GetConfig<VIPConfig>().Tiers) >= 4) {
            emailTo = PlatformConstants.SUPPORT_EMAIL_VIP;
        }
        string fullEmail = "mailto:" + emailTo + "?" + subject + body + User.UserID + "%0D%0A" + GenerateDataHash(purchaseData) + "%0D%0A%0D%0A";
        Util.OpenURL(fullEmail);
    }

    /*
        =============
        BLOB PUBLISHING
        =============
    */
    private bool SetNewUserResources;

    public void TryPublishBlob() {
        if (GetExperiment("PublishBlob") != 1) {
            return;
        }

        if (User.Level.LevelNum <= 1) {
            return;
        }

        if (User.GetDate("PublishBlob") != null) {
            return;
        }

        UnityRunner.Instance.StartCoroutine(PublishBlob());
    }

    IEnumerator PublishBlob() {
        string dataPath = Application.persistentDataPath;

        List<string> tempList = new List<string>(LocalFilePersistence.DATA_FILES);
        // Publish the most recently written save file.
        tempList.Sort((s1,s2) => {
            var f1 = File.Exists(dataPath + "/" + s1) ? File.GetLastWriteTimeUtc(dataPath + "/" + s1) : new System.DateTime();
            var f2 = File.Exists(dataPath + "/" + s2) ? File.GetLastWriteTimeUtc(dataPath + "/" + s2) : new System.DateTime();
            // descending order
            return f2.CompareTo(f1);
        });

        var existingFile = tempList.FirstOrDefault(f => File.Exists(dataPath + "/" + f));
        if (existingFile == null) {
            yield break;
        }

        byte[] saveFileData = File.ReadAllBytes(dataPath + "/" + existingFile);

        string userKey = string.Empty;

        if (User.Stats.SumPurchases > 0) {
            userKey += "p/";
        }

        userKey += User.UserID;

        WWWForm form = new WWWForm();
        form.AddField("key", userKey);
        form.AddBinaryData("file", saveFileData, userKey, "binary/octet-stream");

        WWW www = new WWW("http://publicblobs.example", form);
        yield return www;

        if (string.IsNullOrEmpty(www.error)) {
            User.SetDate("PublishBlob", System.DateTime.Now);
        }
    }

    public void CheckLike(System.Action<bool, double> resultCallback) {
        if (User.GetResource("LikeRewardGranted").Count >= 1) {
            resultCallback(true, 0);
        } else if (FacebookReady && FB.IsLoggedIn) {

            FB.API("me/likes/" + FAN_PAGE_ID, HttpMethod.GET, delegate (IGraphResult result) {
                if (string.IsNullOrEmpty(result.Error)) {
                    IDictionary<string,object> dict = result.ResultDictionary;

                    object obj;
                    if (dict.TryGetValue("data", out obj)) {
                        List<object> myFriends = (List<object>)obj;  
                        if (myFriends.Count > 0) {
                            StatsManager.Instance.LogEvent("fbFanPageLiked",new Dictionary<string, object>(){{"playerLevel",User.Level.LevelNum.ToString()}}, false, 0, true);
                            User.UpdateResource(User.LastBundleConfig.GetGift("LikeReward"));
                            User.UpdateResource(new Resource{Name="LikeRewardGranted",Count=1});
                            resultCallback(true, User.LastBundleConfig.GetGift("LikeReward").Count);
                            return;
                        }
                    }
                }
                resultCallback(false, 0);
            });
        }
    }

    public double GrantLoginReward() {
        if (FB.IsLoggedIn && User.GetResource("FBLoginRewardGranted").Count < 1) {
            User.UpdateResource(User.LastBundleConfig.GetGift("FBLoginReward"));
            User.UpdateResource(new Resource{Name="FBLoginRewardGranted",Count=1});
            return User.LastBundleConfig.GetGift("FBLoginReward").Count;
        } else {
            return 0;
        }
    }

    public void AddPersistence(IPersistence persistence) {
        if (Persistence.Contains(persistence)) {
            return;
        }

        var list = Persistence.ToList();
        list.Add(persistence);
        Persistence = list.ToArray();
    }

    public void CheckFBRequests() {
        if (FB.IsLoggedIn) {
            FB.API("me/apprequests", HttpMethod.GET, delegate(IGraphResult result) {
                if (string.IsNullOrEmpty(result.Error)) {
                    IDictionary<string,object> dict = result.ResultDictionary;

                    object obj;
                    if (dict.TryGetValue("data", out obj)) {
                        List<object> myFriends = (List<object>)obj;  
                        foreach (var item in myFriends) {           
                            Debug.Log ("REQUEST: " + ((Dictionary<string, object>)item) ["id"]);             
                        }
                    }
                }
            });
        }
    }

    public void RedeemRequest(string id, string giftId, Action callback) {
        if (FB.IsLoggedIn) {
            FB.API(id, HttpMethod.DELETE, delegate(IGraphResult result) {
                if (string.IsNullOrEmpty(result.Error)) {
                    User.UpdateResource(User.LastBundleConfig.GetGift(giftId));
                    callback();
                }
            });
        }
    }

    public void UpdateFriends() {
        if (FB.IsLoggedIn) {
            FB.API("me/friends?fields=installed,first_name,last_name,name,gender", HttpMethod.GET, delegate(IGraphResult result) {
                if (string.IsNullOrEmpty(result.Error)) {
                    IDictionary<string,object> dict = result.ResultDictionary;
                    object obj;
                    if (dict.TryGetValue("data", out obj)) {
                        List<object> friends = (List<object>)obj;  
                        foreach (var item in friends) {           
                            var friendData = item as Dictionary<string, object>;
                            string id = null; 
                            string name = null;
                            string firstName = null;
                            string lastName = null;
                            string gender = null;
                            bool installed = false;

                            //id & name are always non-null
                            object property;
                            if (friendData.TryGetValue("id", out property)) {
                                id = (string)property;
                                if (friendData.TryGetValue("name", out property)) {
                                    name = (string)property;
                                } 
                                if (friendData.TryGetValue("first_name", out property)) {
                                    firstName = (string)property;
                                } 
                                if (friendData.TryGetValue("last_name", out property)) {
                                    lastName = (string)property;
                                } 
                                if (friendData.TryGetValue("gender", out property)) {
                                    gender = (string)property;
                                } 
                                if (friendData.TryGetValue("installed", out property)) {
                                    installed = (bool)property;
                                } 
                                UpdateFriend(id, installed, name, firstName, lastName, gender);
                            }
                        } 
                        Save ();

                        if( OnFBFriendsUpdated != null )
                        {
                        OnFBFriendsUpdated();
                    }
                    }
                }
            });
        }
    }

    public List<FBFriend> GetValidInviteFriends() {
        List<FBFriend> validFriends = new List<FBFriend>();

        foreach(string id in User.FBFriends.Keys) {
            var fbFriend = User.FBFriends[id];
            if (fbFriend.CollectedInviteBounty || fbFriend.CollectedInstallBounty || fbFriend.Installed) {
                continue;
            }
            if (fbFriend.LastInvite.HasValue && fbFriend.LastInvite >= DateTime.UtcNow - TimeSpan.FromDays(0.0)) {
                continue; 
            }
            validFriends.Add(fbFriend);
        }
        return validFriends;
    }

    public void UpdateFriend(string id, bool installed, string name, string fname, string lname, string gender) {
        FBFriend fbFriend;
        if (User.FBFriends.ContainsKey(id)) {
            fbFriend = User.FBFriends[id];
        } else {
            fbFriend = new FBFriend() {
                ID = id
            };
            User.FBFriends[id] = fbFriend;
        }
        fbFriend.Name = name;
        fbFriend.FirstName = fname;
        fbFriend.LastName = lname;
        fbFriend.Gender = gender;
        if (installed) {
            fbFriend.Installed = true;
            if (fbFriend.LastInvite != null &&
                !string.IsNullOrEmpty(fbFriend.InstallBounty) &&
                !fbFriend.CollectedInstallBounty && !fbFriend.CollectedInviteBounty) {
                User.UpdateResource(User.LastBundleConfig.GetGift(fbFriend.InstallBounty));
                User.GetResource("InviteBountyTotal").Count += User.LastBundleConfig.GetGift(fbFriend.InstallBounty).Count;
                fbFriend.CollectedInstallBounty = true;
            }
        }
    }

    public event Action<string> OnRewardLink;

    public event Action OnFBFriendsUpdated;

    public double GetExpMultiplier(string currentMachine = "None") {
        double expMultiplier = 1.0;

        if(!double.IsNaN(ExpMultiplierOverride)) {
            expMultiplier = ExpMultiplierOverride;
        }

        BonusXPModifier bonusXP = Modifier.GetFirstActive<BonusXPModifier>();
        if (bonusXP != null) {
            if (bonusXP.Machines.IndexOf("All") != -1 || bonusXP.Machines.IndexOf(currentMachine) != -1) {
                expMultiplier *= bonusXP.XPMultiplier;
            }
        }

        return expMultiplier;
    }

    public double GetPlayerTenureDays() {
        if (User.Stats.InstallDate != null && User.Stats.InstallDate.HasValue) {
            return Math.Floor((DateTime.UtcNow - User.Stats.InstallDate.Value).TotalDays);
        } else {
            return 0;
        }
    }

    public void CheckPlayerLevelFallback() {
        if(User.Level.LevelNum < User.HighestGrantedLevel) {
            // Force Back to old level
            var cfg = GameConfig.Instance;
            var level = cfg.Levels.Find((Level l) => {
                return l.LevelNum == User.HighestGrantedLevel;
            });

            if (level != null) {
                User.Exp = level.RequiredExp;
            }
        }
    }

    public bool CanGetGiftFromRocket() {
        //every day
        if (!User.SaleTimestamps.ContainsKey("GiftFromRocket") ||
            Util.DaysSinceDate(User.SaleTimestamps["GiftFromRocket"], false)>=1) {
            return true;
        }
        return false;
    }

    public void ClaimedGiftFromRocket() {
        User.SaleTimestamps["GiftFromRocket"] = DateTime.Now;
    }

    public void AddVIPPoints(double amount, string source) {
        if (amount > 0) {
            VIPUserEx.AddVIPPoints(User, amount, source);
        }

        UpdateVIPData();
    }

    public void UpdateVIPData() {
        int newVipTier = VIPUserEx.CalculateVIPTier(User);

        UILogic uiLogic = (UILogic)UnityEngine.Object.FindObjectOfType(typeof(UILogic));
        
        if (uiLogic != null && GetExperiment("VIP_UIv2") == 1) {
            if (uiLogic.CurrentSlotMachineUI != null) {
                uiLogic.CurrentSlotMachineUI.UpdateVIPUI(LastVipTier != newVipTier);
            }
        }

        CheckVipLevelUp();
        LastVipTier = newVipTier;
    }

    private void CheckVipLevelUp() {
        int currentTier = VIPUserEx.CalculateVIPTier(User);

        if (currentTier == LastVipTier) {
            return;
        }

        Talvirio.RocketNetwork.VipTier = currentTier;

        if (LastVipTier <= 0) {            
            var noParameters = new TriggerParams();
            IncentiveManager.Instance.ScheduleTriggeredNotifications<VIPFirstTimeTrigger,TriggerParams>(noParameters);

            var specialOffer = SpecialOfferManager.Instance.GetActiveOffer<VIPFirstTimeTrigger, TriggerParams>(noParameters);
            if (specialOffer != null) {
                UnityRunner.Instance.StartCoroutine(SpecialOfferDialog.LoadSpecialOfferDialog(specialOffer));
            }
        }

        var triggerParams = new VIPLevelUpTriggerParams(currentTier);
        IncentiveManager.Instance.ScheduleTriggeredNotifications<VIPLevelUpTrigger,VIPLevelUpTriggerParams>(triggerParams);

        var specialOfferLevelUp = SpecialOfferManager.Instance.GetActiveOffer<VIPLevelUpTrigger, VIPLevelUpTriggerParams>(triggerParams);
        if (specialOfferLevelUp != null) {
            UnityRunner.Instance.StartCoroutine(SpecialOfferDialog.LoadSpecialOfferDialog(specialOfferLevelUp));
        }


        StatsManager.Instance.LogEvent("vipLevelUp", new Dictionary<string, object>() {
            { "vipTier", currentTier },
        }, false, 0, false);


        UILogic uiLogic = (UILogic)UnityEngine.Object.FindObjectOfType(typeof(UILogic));
        if (uiLogic != null) {
            VIPMemberDialog dialog;

            if (GetExperiment("VIP_UIv2") == 1 && uiLogic.CurrentSlotMachineUI != null) {
                dialog = uiLogic.CurrentSlotMachineUI.UIShowVIPMemberDialog("VIPLevelUp", true);
            } else {
                dialog = uiLogic.ShowVIPMemberDialog(true, new UnityEngine.Vector3(-340, 220, 0), "VIPLevelUp");
            }
            int previousVipTier = LastVipTier;
            dialog.OnDialogClosed += ()=> {
                VIPConfig vcfg = PlatformConstants.GetConfig<VIPConfig>();
                VIPTier[] tierList = vcfg.Tiers;

                int oldPoints = tierList[previousVipTier].PointRequirement;
                int newPoints = tierList[currentTier].PointRequirement;

                List<LobbyCard> cards = Util.FindAllLobbyCards();
                IEnumerable<LobbyCard> lobbyCardQuery = cards.Where(card => card.VIPTier.PointRequirement > oldPoints && card.VIPTier.PointRequirement <= newPoints);
                foreach (var card in lobbyCardQuery) {
                    card.PlayUnlockAnimation();
                }
            };
        }
    }

    public void TrackInflow(string sourceName, double count) {
        User.Stats.TrackInflow(sourceName, count, User.GetResource("isFeatured").Count==1);
    }

    public void TrackOutflow(string sourceName, double count) {
        User.Stats.TrackOutflow(sourceName, count, User.GetResource("isFeatured").Count==1);
    }

    private float currentVolume = 1.0f;

    public void UpdateGameVolume() {
        User.MuteMusic = User.MuteSound = false;

        if (User.MuteAll) {
            currentVolume = AudioListener.volume;
            AudioListener.volume = 0.0f;
        } else {
            AudioListener.volume = currentVolume;
        }
    }

    public void AddToFavoriteMachines(string name, string source) {
        string favstr = string.Empty;
        if (User.HasString("FavoriteMachines")) {
            favstr = User.GetString("FavoriteMachines");
        }
        var favlist = favstr.Split(',').ToList();
        if (!favlist.Contains(name)) {
            favlist.Add(name);
        }
        User.SetString("FavoriteMachines", string.Join(",", favlist.ToArray()));
        StatsManager.Instance.LogEvent("AddToFavorites", new Dictionary<string, object>(){
        {"Machine", name},
            {"Source", source}
        }, false);
    }

    public void RemoveFromFavoriteMachines(string name, string source) {
        string favstr = string.Empty;
        if (User.HasString("FavoriteMachines")) {
            favstr = User.GetString("FavoriteMachines");
        }
        var favlist = favstr.Split(',').ToList();
        if (favlist.Contains(name)) {
            favlist.Remove(name);
        }
        User.SetString("FavoriteMachines", string.Join(",", favlist.ToArray()));
        StatsManager.Instance.LogEvent("RemoveFromFavorites", new Dictionary<string, object>(){
        {"Machine", name},
            {"Source", source}
        }, false);
    }

    public List<string> GetFavoriteMachines() {
        List<string> favlist = new List<string>();
        if (User.HasString("FavoriteMachines")) {
            var favstr = User.GetString("FavoriteMachines");
            favlist = favstr.Split(',').ToList();
        }
        return favlist;
    }

    public string GetFavoriteMachinesString() {
        string favlist = string.Empty;
        if (User.HasString("FavoriteMachines")) {
            favlist = User.GetString("FavoriteMachines");
        }
        return favlist;
    }

    private int LastVipTier = -1;
}
