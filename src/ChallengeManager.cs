/*
 * Runs a slot game's timed challenges. It loads challenge definitions from a remote config, a
 * downloaded disk copy or the bundled app config. It chooses which set applies: the
 * version-specific list when it is non-empty, otherwise the cross-version list, optionally cut
 * down to a random per-tier subset stored on the user. It then advances per-user progress from
 * bets, spin results, hourly collections and purchases. Progress lives in ChallengeData records on
 * the user, created lazily by FetchOrCreateUserData with a goal tier taken from the VIP tier, and
 * that tier indexes each challenge's goals, minimum bets, rewards and start progress. Listeners
 * hear about progress, milestones, completion and redemption through events, and much of the
 * behaviour branches on the "DailyChallenges" experiment.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Engine;
using UnityEngine.Networking;
using Wellezo.Economy;


public class ChallengeManager
{
    /// <summary>pic url base for the challenges</summary>
    private static readonly string CHALLENGE_PIC_URL_BASE = PlatformConstants.REMOTE_GAME_BASE + "/ChallengeBadges/";
    /// <summary>
    /// Backing field for Instance. SetRandomizeChallenges reads TierSpots through this field rather
    /// than through this, so it relies on the singleton already existing.
    /// </summary>
    protected static ChallengeManager instance = null;
    public const string CONFIG_VERSION = "V_1.0";
    /// <summary>
    /// Config key whose value is the list of challenge entries handed to Challenge.ParseChallenges.
    /// </summary>
    public const string CHALLENGES_CONFIG_KEY = "Challenges";
    /// <summary>
    /// Config key whose value is a dictionary holding a "Tiers" list, read by
    /// SetRandomChallengesData.
    /// </summary>
    public const string RANDOMIZE_CHALLENGES_CONFIG_KEY = "RandomChallenges";
    /// <summary>
    /// User string key holding the comma-joined keys of the randomly selected challenges; its
    /// presence means a selection has already been drawn.
    /// </summary>
    public const string RANDOMIZE_CHALLENGES_KEY = "RandomizeChallenges";
    /// <summary>
    /// Experiment name; randomization is on only when the experiment value is exactly 1.
    /// </summary>
    public const string RANDOMIZE_CHALLENGES_EXPERIMENT = "RandomizeChallenges";
    /// <summary>
    /// Version-specific definitions; whenever this list is non-empty it takes priority over
    /// CrossVersionChallenges.
    /// </summary>
    private List<Challenge> Challenges;
    /// <summary>
    /// Definitions set by LoadFromWeb and LoadFromDisk through SetChallenges with versionSpecific
    /// false.
    /// </summary>
    private List<Challenge> CrossVersionChallenges;
    /// <summary>
    /// Cached randomized subset; InitRandomizeChallenges rebuilds it only while it is empty.
    /// </summary>
    private List<Challenge> RandomizedChallenges;
    /// <summary>
    /// Set by OnEnterMachine and matched against a challenge's TargetMachines in
    /// IsProgressEligible.
    /// </summary>
    protected string CurrentMachine;
    /// <summary>
    /// Most recent bet, used for the minimum-bet check and as the base of the big-win threshold.
    /// </summary>
    protected double LastBet;
    /// <summary>
    /// Consecutive winning spins counted by AddProgressForChallengeOnSpinResult; held on the
    /// manager, not on the user.
    /// </summary>
    protected int WinStreak;
    /// <summary>
    /// Consecutive losing spins; a LoseStreak challenge resets it to zero after it counts a streak.
    /// </summary>
    protected int LoseStreak;
    /// <summary>
    /// Version of the cross-version config currently applied. Starting at 0 means any remote config
    /// with a higher version replaces it; CheckForConfigOverride sets it to -1.
    /// </summary>
    public static int CROSS_VERSION_CONFIG_VERSION = 0;
    /// <summary>
    /// Set only by a successful web load.
    /// </summary>
    public bool CrossVersionChallengesConfigLoaded = false;
    /// <summary>
    /// Label of where the applied config came from: "Web", "Disk", "App" or "Override".
    /// </summary>
    public static string CROSS_VERSION_CONFIG_LOADED_FROM;

    public event Action<Challenge, double, double> OnChallengeProgress;
    public event Action<Challenge, double, double> OnChallengeInterval;
    public event Action<Challenge> OnChallengeCompleted;
    public event Action<Challenge> OnChallengeRedeemed;
    public DialogView CurrentChallengeDialog { get; private set; }

    private readonly RemoteAssetManager AssetManager = new RemoteAssetManager();
    /// <summary>
    /// Caches one RemoteTexture per badge id, so each badge is requested once and later callers
    /// reuse the same load.
    /// </summary>
    private readonly Dictionary<string, RemoteTexture> BadgeImages = new Dictionary<string, RemoteTexture>();
    /// <summary>
    /// Maps a difficulty tier to how many challenges of that tier are drawn at random. It stays
    /// null until SetRandomChallengesData runs.
    /// </summary>
    public Dictionary<int, int> TierSpots = null;

    /// <summary>
    /// Starts with empty lists, so the lookups have lists to read before any config has loaded.
    /// </summary>
    public ChallengeManager()
    {
        this.Challenges = new List<Challenge>();
        this.CrossVersionChallenges = new List<Challenge>();
        this.RandomizedChallenges = new List<Challenge>();
    }

    /// <summary>
    /// Creates the shared manager on first access and returns that same object afterwards.
    /// </summary>
    public static ChallengeManager Instance
    {
        get {
            return instance != null ? instance : (instance = new ChallengeManager());
        }
    }

    /// <summary>
    /// Coroutine that fetches the remote cross-version config. It applies the config only when its
    /// version exceeds CROSS_VERSION_CONFIG_VERSION. Exceptions thrown while applying it are logged
    /// and swallowed, and CheckForConfigOverride runs afterwards in every case.
    /// </summary>
    public System.Collections.IEnumerator LoadFromWeb()
    {
        // Seconds since 1970 in UTC, added as a query parameter so each request URL differs and a
        // cached response is not reused.
        int timestamp = (int)DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).TotalSeconds;
        string remotePath = PlatformConstants.REMOTE_GAME_BASE + "/Content/CrossVersionChallengesConfig/V_1.0/CrossVersionChallengesConfig.txt?t=" + timestamp;
        using (UnityWebRequest remoteFile = UnityWebRequest.Get(remotePath))
        {
            // Suspends the coroutine until the request finishes; the body is parsed only after
            // that.
            yield return remoteFile.Send();

            try
            {
                Dictionary<string, object> deserialized = Util.LoadDeserializedConfigObjectFromWeb(remoteFile, "CrossVersionChallengesConfig.txt");

                // Example: if the disk copy set the version to 3, a web config with version 3 is
                // ignored and one with version 4 is applied.
                if (deserialized != null && Util.GetVersionFromObject(deserialized) > ChallengeManager.CROSS_VERSION_CONFIG_VERSION)
                {
                    if (deserialized.ContainsKey(CHALLENGES_CONFIG_KEY))
                    {
                        List<object> loadedChallengesConfig = deserialized[CHALLENGES_CONFIG_KEY] as List<object>;
                        // Passing false stores the list as the cross-version set, leaving any
                        // version-specific list in place.
                        this.SetChallenges(Challenge.ParseChallenges(loadedChallengesConfig), false);
                        this.CrossVersionChallengesConfigLoaded = true;
                        ChallengeManager.CROSS_VERSION_CONFIG_LOADED_FROM = "Web";
                        ChallengeManager.CROSS_VERSION_CONFIG_VERSION = Util.GetVersionFromObject(deserialized);
                        // GameObject.Find returns null when no object has this name, and the
                        // GetComponent call then throws. The catch below logs that exception, the
                        // challenge list has already been set by then, and the random-data block
                        // that follows is skipped.
                        ChallengeConfigTracker tracker = GameObject.Find("ChallengeConfigTracker").GetComponent<ChallengeConfigTracker>();
                        tracker.updateText();
                    }
                    if (deserialized.ContainsKey(RANDOMIZE_CHALLENGES_CONFIG_KEY))
                    {
                        Dictionary<string, object> randomChallengesData = deserialized[RANDOMIZE_CHALLENGES_CONFIG_KEY] as Dictionary<string, object>;
                        SetRandomChallengesData(randomChallengesData);
                    }
                }
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogError(e.Message);
            }
        }
        CheckForConfigOverride();
    }

    /// <summary>
    /// Picks between the downloaded disk copy and the config bundled with the app. The disk copy is
    /// used only when it is newer; otherwise the app copy is used. Unlike LoadFromWeb, nothing here
    /// is wrapped in try/catch and CrossVersionChallengesConfigLoaded is not set.
    /// </summary>
    public void LoadFromDisk()
    {
        Dictionary<string, object> oldAssetShops = Util.LoadDeserializedConfigObjectFromApp("CrossVersionChallengesConfig");
        Dictionary<string, object> diskCrossChallenges = Util.LoadDeserializedConfigObjectFromDisk("CrossVersionChallengesConfig.txt");
        if (diskCrossChallenges != null && Util.IsNewerVersionThan(diskCrossChallenges, oldAssetShops))
        {
            if (diskCrossChallenges.ContainsKey(CHALLENGES_CONFIG_KEY))
            {
                List<object> loadedChallengesConfig = diskCrossChallenges[CHALLENGES_CONFIG_KEY] as List<object>;
                this.SetChallenges(Challenge.ParseChallenges(loadedChallengesConfig), false);
                ChallengeManager.CROSS_VERSION_CONFIG_LOADED_FROM = "Disk";
                ChallengeManager.CROSS_VERSION_CONFIG_VERSION = Util.GetVersionFromObject(diskCrossChallenges);
                ChallengeConfigTracker tracker = GameObject.Find("ChallengeConfigTracker").GetComponent<ChallengeConfigTracker>();
                tracker.updateText();
            }
            if (diskCrossChallenges.ContainsKey(RANDOMIZE_CHALLENGES_CONFIG_KEY))
            {
                Dictionary<string, object> randomChallengesData = diskCrossChallenges[RANDOMIZE_CHALLENGES_CONFIG_KEY] as Dictionary<string, object>;
                SetRandomChallengesData(randomChallengesData);
            }
        } else
        {
            // When the app config is also missing, nothing is loaded and the lists keep whatever
            // they held before.
            if (oldAssetShops != null)
            {
                if (oldAssetShops.ContainsKey(CHALLENGES_CONFIG_KEY))
                {
                    List<object> loadedChallengesConfig = oldAssetShops[CHALLENGES_CONFIG_KEY] as List<object>;
                    this.SetChallenges(Challenge.ParseChallenges(loadedChallengesConfig), false);
                    ChallengeManager.CROSS_VERSION_CONFIG_LOADED_FROM = "App";
                    ChallengeManager.CROSS_VERSION_CONFIG_VERSION = Util.GetVersionFromObject(oldAssetShops);
                    ChallengeConfigTracker tracker = GameObject.Find("ChallengeConfigTracker").GetComponent<ChallengeConfigTracker>();
                    tracker.updateText();
                }
                if (oldAssetShops.ContainsKey(RANDOMIZE_CHALLENGES_CONFIG_KEY))
                {
                    Dictionary<string, object> randomChallengesData = oldAssetShops[RANDOMIZE_CHALLENGES_CONFIG_KEY] as Dictionary<string, object>;
                    SetRandomChallengesData(randomChallengesData);
                }
            }
        }

        // Runs last so that a non-empty version-specific list relabels whatever source was just
        // recorded.
        CheckForConfigOverride();
    }

    public bool IsRandomizedChallengesEnabled()
    {

        // Any experiment value other than 1 leaves randomization off.
        return UserManager.Instance.GetExperiment(RANDOMIZE_CHALLENGES_EXPERIMENT) == 1;
    }

    /// <summary>
    /// Replaces TierSpots on every call. A null conf or one without "Tiers" leaves an empty map, so
    /// no challenges are drawn. Each entry supplies DifficultyTier and Spots, and a repeated tier
    /// keeps the later entry. Example: [{DifficultyTier:1,Spots:2},{DifficultyTier:2,Spots:1}]
    /// gives {1:2, 2:1}.
    /// </summary>
    public void SetRandomChallengesData(Dictionary<string, object> conf)
    {
        this.TierSpots = new Dictionary<int, int>();

        if (conf != null && conf.ContainsKey("Tiers"))
        {
            List<object> tierList = conf["Tiers"] as List<object>;
            foreach (object tier in tierList)
            {
                Dictionary<string, object> tierConf = tier as Dictionary<string, object>;
                this.TierSpots[Convert.ToInt32(tierConf["DifficultyTier"])] = Convert.ToInt32(tierConf["Spots"]);
            }
        }
    }

    /// <summary>
    /// When version-specific challenges exist they override the cross-version config, so the
    /// tracker shows "Override". The version becomes -1, which lets a later LoadFromWeb pass its
    /// version check for any config version of 0 or more.
    /// </summary>
    public void CheckForConfigOverride()
    {
        if (Challenges != null && Challenges.Count > 0)
        {
            ChallengeManager.CROSS_VERSION_CONFIG_LOADED_FROM = "Override";
            ChallengeManager.CROSS_VERSION_CONFIG_VERSION = -1;
            ChallengeConfigTracker tracker = GameObject.Find("ChallengeConfigTracker").GetComponent<ChallengeConfigTracker>();
            tracker.updateText();
        }
    }

    /// <summary>
    /// Replaces the chosen list with the given object itself; passing an empty list for the
    /// version-specific set hands priority back to the cross-version list.
    /// </summary>
    public void SetChallenges(List<Challenge> challenges, bool versionSpecific)
    {
        if (versionSpecific)
        {
            this.Challenges = challenges;
        }
        else
        {
            this.CrossVersionChallenges = challenges;
        }
    }

    /// <summary>
    /// Returns the stored list object itself, not a copy: the version-specific list when it is
    /// non-empty, otherwise the cross-version list.
    /// </summary>
    public List<Challenge> GetChallengesUnfiltered()
    {

        List<Challenge> challenges = this.CrossVersionChallenges;
        if (this.Challenges != null && this.Challenges.Count > 0)
        {
            challenges = this.Challenges;
        }
        return challenges;
    }

    /// <summary>
    /// Draws the per-user selection once, only while the user has no stored key string. It then
    /// fills the cached list from that selection while the cache is empty. If the selection matches
    /// no challenge, the cache stays empty and filtering repeats on every call.
    /// </summary>
    private void InitRandomizeChallenges()
    {
        if (IsRandomizedChallengesEnabled())
        {
            List<Challenge> challenges = GetChallengesUnfiltered();
            if (!IsRandomizeChallengesSet())
            {
                SetRandomizeChallenges(challenges);
            }
            if (RandomizedChallenges.Count == 0)
            {
                FilterRandomizeChallenges(challenges);
            }
        }
    }

    /// <summary>
    /// Draws the random selection. Candidates are challenges that are eligible, unredeemed and
    /// repeatable, grouped by DifficultyTier. For each TierSpots entry it draws up to Spots
    /// challenges without replacement. Example: tier 1 holds A, B, C with 2 spots; Next(0,3)=1
    /// takes B, leaving A and C, then Next(0,2)=0 takes A. When spots exceed candidates, every
    /// candidate is taken. Tiers missing from TierSpots are never chosen. The cache is cleared
    /// here, so FilterRandomizeChallenges must run afterwards to refill it.
    /// </summary>
    private void SetRandomizeChallenges(List<Challenge> challenges)
    {
        this.RandomizedChallenges.Clear();
        Dictionary<int, List<Challenge>> challengesByTier = new Dictionary<int, List<Challenge>>();
        List<Challenge> repeatableChallenges = challenges.Where(ch => IsEligible(ch) && !IsRedeemed(ch) && ch.Repeatable).ToList();
        foreach(Challenge ch in repeatableChallenges)
        {
            int chTier = ch.DifficultyTier;
            if (!challengesByTier.ContainsKey(chTier)) {
                challengesByTier[chTier] = new List<Challenge>();
            }
            challengesByTier[chTier].Add(ch);
        }

        
        List<string> challengeKeys = new List<string>();
        // Seeded from the clock, so each draw differs between calls.
        System.Random rnd = new System.Random();
        foreach (KeyValuePair<int, int> entry in instance.TierSpots)
        {
            for (int tierIt = 0; tierIt < entry.Value; tierIt++)
            {
                // Skips a spot once the tier's pool is exhausted or the tier has no candidates.
                if (challengesByTier.ContainsKey(entry.Key) && challengesByTier[entry.Key].Count > 0) {
                    int rndElement = rnd.Next(0, challengesByTier[entry.Key].Count);
                    Challenge element = challengesByTier[entry.Key].ElementAt(rndElement);
                    challengeKeys.Add(element.Key);
                    challengesByTier[entry.Key].RemoveAt(rndElement);
                }
            }

        }
        // Persists the selection on the user, so the same subset survives restarts until
        // ResetDailyChallenge unsets it.
        UserManager.Instance.User.SetString(RANDOMIZE_CHALLENGES_KEY, string.Join(",", challengeKeys.ToArray()));
    }

    /// <summary>
    /// Keeps the challenges whose key is in the stored selection, in config order rather than draw
    /// order. With no stored string the cache is left unchanged.
    /// </summary>
    private void FilterRandomizeChallenges(List<Challenge> challenges)
    {
        if (IsRandomizedChallengesEnabled() && UserManager.Instance.User.HasString(RANDOMIZE_CHALLENGES_KEY))
        {
            this.RandomizedChallenges = challenges.Where(ch => IsRandomlySelected(ch)).ToList();

        }
    }

    /// <summary>
    /// With randomization on, returns the cached randomized subset instead of the full list,
    /// building it first if needed.
    /// </summary>
    public List<Challenge> GetChallenges()
    {

        List<Challenge> challenges = GetChallengesUnfiltered();
        if (IsRandomizedChallengesEnabled())
        {
            InitRandomizeChallenges();
            challenges = RandomizedChallenges;
        }
        return challenges;
    }

    /// <summary>
    /// Scans the challenges in order. It prefers the first challenge that is completed but not yet
    /// redeemed over the first one that is eligible and unredeemed; in daily mode both picks must
    /// also be repeatable. Reading this property has side effects: user records that are no longer
    /// eligible and are neither completed nor failed get marked failed, and a challengeFailed event
    /// is logged for each.
    /// </summary>
    public Challenge ActiveChallenge
    {
        get {
            Challenge uncompletedActiveChallenge = null;
            Challenge activeChallenge = null;
            Engine.User user = UserManager.Instance.User;
            foreach (Challenge ch in GetChallenges())
            {
                if (UserManager.Instance.GetExperiment("DailyChallenges") == 1)
                {
                    if (uncompletedActiveChallenge == null && this.IsCompleted(ch) && !this.IsRedeemed(ch) && ch.Repeatable)
                    {
                        uncompletedActiveChallenge = ch;
                    }
                    if (activeChallenge == null && this.IsEligible(ch) && !this.IsRedeemed(ch) && ch.Repeatable)
                    {
                        activeChallenge = ch;
                    }
                }
                else
                {
                    if (uncompletedActiveChallenge == null && this.IsCompleted(ch) && !this.IsRedeemed(ch))
                    {
                        uncompletedActiveChallenge = ch;
                    }
                    if (activeChallenge == null && this.IsEligible(ch) && !this.IsRedeemed(ch))
                    {
                        activeChallenge = ch;
                    }
                }

                //fail all active challenges that are no longer eligible to show failed notification on load
                if (user != null && user.Challenges.ContainsKey(ch.Key) && !this.IsEligible(ch) && !this.IsCompleted(ch) && !this.IsFailed(ch))
                {
                    user.Challenges[ch.Key].Failed = true;
                    Dictionary<string, object> statsParams = this.GetStatParams(user, ch);
                    // Progress is logged as a fraction of the goal. Example: progress 30 with goal
                    // 100 logs 0.3.
                    statsParams["challengeProgress"] = user.Challenges[ch.Key].Progress / CalculateGoal(user, ch);
                    StatsManager.Instance.LogEvent(EventId.challengeFailed, statsParams);
                }
            }
            return uncompletedActiveChallenge != null ? uncompletedActiveChallenge : activeChallenge;
        }
    }

    /// <summary>
    /// Every eligible, unredeemed challenge; daily mode also requires Repeatable. Unlike
    /// ActiveChallenge, nothing is marked failed here.
    /// </summary>
    public List<Challenge> ActiveChallenges
    {
        get {
            if (UserManager.Instance.GetExperiment("DailyChallenges") == 1)
            {
                return this.GetChallenges().Where(ch => this.IsEligible(ch) && !this.IsRedeemed(ch) && ch.Repeatable).ToList();
            }
            return this.GetChallenges().Where(ch => this.IsEligible(ch) && !this.IsRedeemed(ch)).ToList();
        }
    }

    /// <summary>
    /// Filters on VisibilityConditions rather than the eligibility conditions, so a challenge can
    /// be visible without being playable.
    /// </summary>
    public List<Challenge> VisibleChallenges
    {
        get {
            if (UserManager.Instance.GetExperiment("DailyChallenges") == 1)
            {
                return this.GetChallenges().Where(ch => this.IsVisible(ch) && ch.Repeatable).ToList();
            }
            return this.GetChallenges().Where(ch => this.IsVisible(ch)).ToList();
        }
    }

    public bool IsRandomizeChallengesSet()
    {

        return UserManager.Instance.User.HasString(RANDOMIZE_CHALLENGES_KEY);
    }

    /// <summary>
    /// In daily mode, resets all repeatable challenges once the first in-progress one has no time
    /// left. CalculateTimeRemaining returns zero for an ineligible challenge, so an in-progress
    /// challenge that has become ineligible also triggers the reset.
    /// </summary>
    public void OnUpdate()
    {
        Engine.User user = UserManager.Instance.User;
        if (user != null)
        {
            if (UserManager.Instance.GetExperiment("DailyChallenges") == 1)
            {
                Challenge ch = Instance.GetFirstInProgressChallenge(user);
                if (ch != null)
                {
                    if (Instance.CalculateTimeRemaining(ch).TotalSeconds <= 0)
                    {
                        Instance.ResetDailyChallenge(user);
                    }
                }
            }
        }
    }

    public bool CanShowChallengeButton()
    {

        // True at player level 7 or above.
        return UserManager.Instance.User.Level.LevelNum >= 7;
    }

    /// <summary>
    /// First challenge, in GetChallenges order, that WillBeEligible reports as starting later; null
    /// if there is none.
    /// </summary>
    public Challenge NextChallenge
    {
        get {
            foreach (Challenge ch in GetChallenges())
            {
                if (this.WillBeEligible(ch))
                {
                    return ch;
                }
            }
            return null;
        }
    }

    /// <summary>
    /// Adds " Left" only when the short form is longer than three characters, so "N/A" and the
    /// empty string stay bare. Example: "05:30" becomes "05:30 Left" and "2 Days" becomes "2 Days
    /// Left".
    /// </summary>
    public string FormatRemainingTime(Challenge ch)
    {
        string remainingTime = this.FormatRemainingTimeShort(ch);
        if (remainingTime.Length > 3)
        {
            remainingTime = remainingTime + " Left";
        }
        return remainingTime;
    }

    /// <summary>
    /// Returns "N/A" when the challenge is ineligible and empty once time has run out. Day counts
    /// are used only above one whole day: 1.5 days gives "1 Day", while exactly 24 hours falls
    /// through to "24:00:00". Above one hour it uses h:mm:ss, so 2h5m3s gives "2:05:03". Otherwise
    /// it uses mm:ss, so 45m7s gives "45:07" and exactly one hour gives "60:00".
    /// </summary>
    public string FormatRemainingTimeShort(Challenge ch)
    {
        if (!this.IsEligible(ch))
        {
            return "N/A";
        }

        TimeSpan ts = this.CalculateTimeRemaining(ch);
        if (ts.TotalSeconds <= 0)
        {
            return string.Empty;
        }

        if (ts.TotalDays > 1)
        {
            int days = (int)ts.TotalDays;
            string dayPlural = days == 1 ? "Day" : "Days";
            return string.Format("{0} {1}", days, dayPlural);
        }

        return ts.TotalHours > 1 ? string.Format("{0}:{1:00}:{2:00}", (int)Math.Floor(ts.TotalHours), ts.Minutes, ts.Seconds) : string.Format("{0:00}:{1:00}", (int)Math.Floor(ts.TotalMinutes), ts.Seconds);
    }

    /// <summary>
    /// Same formatting rules as FormatRemainingTimeShort, but measured from local now to the
    /// challenge's next start, with "NOW!" once that start has passed.
    /// </summary>
    public string FormatNextStartRemainingTime(Challenge ch)
    {
        if (!this.WillBeEligible(ch))
        {
            return "N/A";
        }

        TimeSpan ts = ch.GetNextStartDate() - DateTime.Now;
        if (ts.TotalSeconds <= 0)
        {
            return "NOW!";
        }

        if (ts.TotalDays > 1)
        {
            int days = (int)ts.TotalDays;
            string dayPlural = days == 1 ? "Day" : "Days";
            return string.Format("{0} {1}", days, dayPlural);
        }

        return ts.TotalHours > 1 ? string.Format("{0}:{1:00}:{2:00}", (int)Math.Floor(ts.TotalHours), ts.Minutes, ts.Seconds) : string.Format("{0:00}:{1:00}", (int)Math.Floor(ts.TotalMinutes), ts.Seconds);
    }


    /// <summary>
    /// Checks cooldown conditions first, then date ranges; with neither, or when the challenge is
    /// ineligible, it returns zero. Asking for the cooldown time can create the user record through
    /// FetchOrCreateUserData, which also logs challengeActive.
    /// </summary>
    public TimeSpan CalculateTimeRemaining(Challenge ch)
    {
        if (!this.IsEligible(ch))
        {
            return TimeSpan.Zero;
        }

        CooldownCondition cooldownCond = ch.Conditions.OfType<CooldownCondition>().FirstOrDefault();
        if (cooldownCond != null)
        {
            ChallengeData userChallenge = this.FetchOrCreateUserData(UserManager.Instance.User, ch);

            // Compares against the clock the deadline was stored in: local time when the condition
            // uses local time, UTC otherwise. This matches how FetchOrCreateUserData and
            // ResetDailyChallenge build NextCoolTimeDate.
            if (cooldownCond.UseLocalTime)
            {
                return userChallenge.NextCoolTimeDate - DateTime.Now;

            }
            return userChallenge.NextCoolTimeDate - DateTime.UtcNow;
        }

        DateRangeCondition dateRangeCond = ch.Conditions.OfType<DateRangeCondition>().FirstOrDefault();
        if (dateRangeCond != null)
        {
            // The date range end is compared with local time, whatever setting a cooldown
            // condition has.
            return (dateRangeCond.EndDate - DateTime.Now);
        }

        return TimeSpan.Zero;
    }

    /// <summary>
    /// Chooses a dialog by experiment, in priority order: DailyChallenges first, then
    /// ChallengesV2UI, then the classic dialog. In daily mode the single-challenge dialog appears
    /// only when showSingle is set and the daily set is not yet complete; otherwise the daily
    /// summary is queued. Each path remembers the dialog and attaches the optional close callback.
    /// </summary>
    public void InitChallengeDialog(UILogic ui, Challenge activeChallenge, string curMachine, Action onChallengeDialogClosed = null, bool showSingle = false)
    {
        if (UserManager.Instance.GetExperiment("DailyChallenges") == 1)
        {
            if (showSingle && !this.IsDailyChallengesCompleted(UserManager.Instance.User))
            {
                TimedChallengeDialog dialog = ui.DialogManager.CreateAndQueueDialog<TimedChallengeDialog>("TimedChallengeDialog", false, "DialogPrefabs/");
                this.CurrentChallengeDialog = dialog;
                dialog.Init(activeChallenge, curMachine, false);
                if (onChallengeDialogClosed != null)
                {
                    this.CurrentChallengeDialog.OnDialogClosed += onChallengeDialogClosed;
                }
            } else
            {
                this.CurrentChallengeDialog = ui.DialogManager.CreateAndQueueDialog<TimedChallengeDialogDaily>("TimedChallengeDialogDaily", false, "DialogPrefabs/");
                ((TimedChallengeDialogDaily)this.CurrentChallengeDialog).Init(curMachine, ui);
                if (onChallengeDialogClosed != null)
                {
                    this.CurrentChallengeDialog.OnDialogClosed += onChallengeDialogClosed;
                }
            }
        }
        else if (UserManager.Instance.GetExperiment("ChallengesV2UI") == 1)
        {
            this.CurrentChallengeDialog = ui.DialogManager.CreateAndQueueDialog<TimedChallengeDialogV2>("TimedChallengeDialogV2", false, "DialogPrefabs/");
            ((TimedChallengeDialogV2)this.CurrentChallengeDialog).Init(activeChallenge, curMachine);
            if (onChallengeDialogClosed != null)
            {
                this.CurrentChallengeDialog.OnDialogClosed += onChallengeDialogClosed;
            }
        }
        else
        {
            TimedChallengeDialog dialog = ui.DialogManager.CreateAndQueueDialog<TimedChallengeDialog>("TimedChallengeDialog", false, "DialogPrefabs/");
            this.CurrentChallengeDialog = dialog;
            dialog.Init(activeChallenge, curMachine, true);
            if (onChallengeDialogClosed != null)
            {
                this.CurrentChallengeDialog.OnDialogClosed += onChallengeDialogClosed;
            }
        }
    }

    /// <summary>
    /// Each of the three status checks returns false when there is no user or no record for the
    /// key, and none of them creates a record.
    /// </summary>
    public bool IsCompleted(Challenge ch)
    {
        Engine.User user = UserManager.Instance.User;
        return (user != null && user.Challenges.ContainsKey(ch.Key) && user.Challenges[ch.Key].Completed);
    }

    public bool IsRedeemed(Challenge ch)
    {
        Engine.User user = UserManager.Instance.User;
        return (user != null && user.Challenges.ContainsKey(ch.Key) && user.Challenges[ch.Key].Redeemed);
    }

    public bool IsFailed(Challenge ch)
    {
        Engine.User user = UserManager.Instance.User;
        return (user != null && user.Challenges.ContainsKey(ch.Key) && user.Challenges[ch.Key].Failed);
    }

    /// <summary>
    /// Returns true when randomization is off or no selection is stored, so
    /// FilterRandomizeChallenges then keeps every challenge. The stored string is split again on
    /// every call.
    /// </summary>
    public bool IsRandomlySelected(Challenge ch)
    {
        if (IsRandomizedChallengesEnabled() && UserManager.Instance.User.HasString(RANDOMIZE_CHALLENGES_KEY))
        {
            string challengesSet = UserManager.Instance.User.GetString(RANDOMIZE_CHALLENGES_KEY);
            String[] keys = challengesSet.Split(',');
            return keys.Contains(ch.Key);
        }
        return true;
    }

    public bool IsEligible(Challenge ch)
    {
        return Condition.AreConditionsValid(ch.Conditions);

    }

    public bool IsVisible(Challenge ch)
    {
        return Condition.AreConditionsValid(ch.VisibilityConditions);
    }

    /// <summary>
    /// True only when every date-range condition starts in the future, every day-of-week condition
    /// is currently invalid, and every other condition is valid now. With no conditions at all it
    /// returns true. Example: a date range starting tomorrow plus a level condition already met
    /// gives true.
    /// </summary>
    public bool WillBeEligible(Challenge ch)
    {
        foreach (Condition c in ch.Conditions)
        {
            if (c is DateRangeCondition)
            {
                DateRangeCondition drc = c as DateRangeCondition;
                if (drc.StartDate <= DateTime.Now)
                {
                    return false;
                }
            }
            else if (c is DayOfTheWeekCondition)
            {
                DayOfTheWeekCondition drc = c as DayOfTheWeekCondition;
                if (drc.IsValid())
                {
                    return false;
                }
            }
            else if (!c.IsValid())
            {
                return false;
            }
        }
        return true;
    }

    public void OnEnterMachine(string machineName)
    {
        this.CurrentMachine = machineName;
    }

    /// <summary>
    /// Records the bet without adding any progress, unlike OnBet.
    /// </summary>
    public void SetBet(double bet)
    {
        this.LastBet = bet;
    }

    /// <summary>
    /// Records the bet, then adds progress. In daily mode every active challenge gets it; otherwise
    /// only ActiveChallenge does, and reading that property can mark stale challenges failed.
    /// </summary>
    public void OnBet(double bet, UILogic ui = null)
    {
        this.LastBet = bet;
        if (UserManager.Instance.GetExperiment("DailyChallenges") == 1)
        {
            List<Challenge> challenges = this.ActiveChallenges;
            if (challenges != null)
            {
                foreach (Challenge activeChallenge in challenges)
                {
                    AddProgressOnBet(activeChallenge, bet, ui);
                }
            }
        }
        else
        {
            Challenge activeChallenge = this.ActiveChallenge;
            if (activeChallenge != null)
            {
                AddProgressOnBet(activeChallenge, bet, ui);
            }
        }
    }

    /// <summary>
    /// Spin challenges gain 1 per bet and Bet challenges gain the rounded bet; other types ignore
    /// bets. Math.Round rounds halves to even, so 2.5 adds 2 and 3.5 adds 4.
    /// </summary>
    private void AddProgressOnBet(Challenge challenge, double bet, UILogic ui = null)
    {
        if (challenge is SpinChallenge)
        {
            this.AddProgress(UserManager.Instance.User, challenge, 1, ui);
        }
        else if (challenge is BetChallenge)
        {
            this.AddProgress(UserManager.Instance.User, challenge, (int)Math.Round(bet), ui);
        }
    }

    public void OnSpinResult(Spin spin, SlotConfig config, UILogic ui = null)
    {

        // Total credits won on this spin, across all winnings.
        double creditsEarned = spin.AllWinnings().SumResource("Credits");

        this.AddProgressForChallengeOnSpinResult(ActiveChallenge, spin, config, creditsEarned, ui);
    }

    /// <summary>
    /// With no active challenge it returns before the streaks are touched, so spins played then do
    /// not count toward streaks. In daily mode the active challenge only gates the call, and every
    /// active challenge that is not yet completed is updated.
    /// </summary>
    private void AddProgressForChallengeOnSpinResult(Challenge activeChallenge, Spin spin, SlotConfig config, double creditsEarned, UILogic ui = null)
    {
        if (activeChallenge == null)
        {
            return;
        }

        //update streaks
        if (creditsEarned > 0)
        {
            WinStreak++;
            LoseStreak = 0;
        }
        else
        {
            WinStreak = 0;
            LoseStreak++;
        }

        //update active challenges progress
        if (UserManager.Instance.GetExperiment("DailyChallenges") == 1)
        {
            List<Challenge> challenges = this.ActiveChallenges;
            foreach (Challenge c in challenges)
            {
                ChallengeData challengeData = this.FetchOrCreateUserData(UserManager.Instance.User, c);
                if (!challengeData.Completed)
                {
                    UpdateProgressBasedOnChallengeType(c, spin, config, creditsEarned, ui);
                }
            }
        }
        else
        {
            UpdateProgressBasedOnChallengeType(activeChallenge, spin, config, creditsEarned, ui);
        }
    }

    /// <summary>
    /// Applies nothing unless the challenge's spin-result conditions hold for this result. The
    /// else-if chain then handles only the first branch that matches the challenge type.
    /// </summary>
    private void UpdateProgressBasedOnChallengeType(Challenge activeChallenge, Spin spin, SlotConfig config, double creditsEarned, UILogic ui = null) {
        if (!SpinResultCondition.AreConditionsValid(activeChallenge.SpinResultConditions, spin.Result, config))
        {
            return;
        }

        if (activeChallenge is WinChallenge && creditsEarned > 0)
        {
            this.AddProgress(UserManager.Instance.User, activeChallenge, 1, ui);
        }
        else if (activeChallenge is BigWinChallenge)
        {
            double bigWinThreshold;
            double? bigWinThresholdOverride = (activeChallenge as BigWinChallenge).BigWinThreshold;
            // A per-challenge threshold overrides the machine's one. Example: LastBet 100 with
            // threshold 20 needs at least 2000 credits won.
            bigWinThreshold = bigWinThresholdOverride != null ? (double)bigWinThresholdOverride : config.BigWinThreshold;
            if (creditsEarned >= LastBet * bigWinThreshold)
            {
                this.AddProgress(UserManager.Instance.User, activeChallenge, 1, ui);
            }
        }
        else if (activeChallenge is WinningsChallenge && creditsEarned > 0)
        {
            this.AddProgress(UserManager.Instance.User, activeChallenge, (int)Math.Round(creditsEarned), ui);
        }
        else if (activeChallenge is WinStreakChallenge && WinStreak >= (activeChallenge as WinStreakChallenge).StreakLength)
        {
            this.AddProgress(UserManager.Instance.User, activeChallenge, 1, ui);
        }
        else if (activeChallenge is LoseStreakChallenge && LoseStreak >= (activeChallenge as LoseStreakChallenge).StreakLength)
        {
            this.AddProgress(UserManager.Instance.User, activeChallenge, 1, ui);
            LoseStreak = 0;
        }
        else if (activeChallenge is CollectSymbolsChallenge)
        {
            CollectSymbolsChallenge collectSymbolsChallenge = activeChallenge as CollectSymbolsChallenge;
            int collectedSymbols = 0;

            // Counts matching symbols only on winning paylines, and counts each grid position once
            // even when several lines pass through it. Example: two winning lines sharing position
            // (2,1) with a target symbol add 1, not 2.
            if (collectSymbolsChallenge.OnlyOnWin)
            {
                List<SymbolWithPosition> symbolsProcessed = new List<SymbolWithPosition>();
                foreach (Winning win in spin.Result.Winnings)
                {
                    if (win is WinningLine)
                    {
                        foreach (SymbolWithPosition symbolWithPos in ((WinningLine)win).GetWinningPaylineSymbols(true))
                        {
                            int index = Array.IndexOf(collectSymbolsChallenge.Symbols, symbolWithPos.Symbol.Name);
                            if (index > -1 && !symbolsProcessed.Exists(prev => prev.x == symbolWithPos.x && prev.y == symbolWithPos.y))
                            {
                                collectedSymbols++;
                                symbolsProcessed.Add(symbolWithPos);
                            }
                        }
                    }
                }
            }
            else
            {
                // Counts every matching symbol on the grid, skipping cells masked off in the first
                // payline's disabled mask. Cells outside the mask's bounds count as enabled.
                MachineSymbols machineSymbols = spin.Result.MachineSymbols;
                MachineMask disabledMask = config.Paylines[0].DisabledMask;
                for (int i = 0; i < machineSymbols.Count; i++)
                {
                    for (int j = 0; j < machineSymbols[i].Count; j++)
                    {
                        if (disabledMask != null && disabledMask.Count > i && disabledMask[i].Count > j && disabledMask[i][j])
                        {
                            continue;
                        }
                        //preserve old behavior (equal to onlyonwin = false)
                        int index = Array.IndexOf(collectSymbolsChallenge.Symbols, machineSymbols[i][j].Name);
                        if (index > -1)
                        {
                            collectedSymbols++;
                        }
                    }
                }
            }

            if (collectedSymbols > 0)
            {
                this.AddProgress(UserManager.Instance.User, activeChallenge, collectedSymbols, ui);
            }
        }
    }

    /// <summary>
    /// Adds the default progress of 1 to hourly-collection challenges: in daily mode each active
    /// one, otherwise only ActiveChallenge.
    /// </summary>
    public void OnCollectHourly()
    {
        if (UserManager.Instance.GetExperiment("DailyChallenges") == 1)
        {
            List<Challenge> challenges = this.ActiveChallenges;
            if (challenges != null)
            {
                foreach (Challenge activeChallenge in challenges)
                {
                    if (activeChallenge is CollectHourlyChallenge)
                    {
                        AddProgress(UserManager.Instance.User, activeChallenge);
                    }
                }
            }
        }
        else
        {
            Challenge activeChallenge = this.ActiveChallenge;
            if (activeChallenge != null && activeChallenge is CollectHourlyChallenge)
            {
                AddProgress(UserManager.Instance.User, activeChallenge);
            }
        }
    }

    /// <summary>
    /// With no target machines and no minimum bet, progress always counts. A target list containing
    /// "All" matches any machine; otherwise CurrentMachine must be in the list. A positive minimum
    /// bet must not exceed LastBet. Example: targets ["X"] while on machine "Y" gives false.
    /// CalculateMinBet may create the user record.
    /// </summary>
    public bool IsProgressEligible(Engine.User user, Challenge ch)
    {
        double minBet = this.CalculateMinBet(user, ch);
        if (ch.TargetMachines.Length == 0 && minBet == 0)
        {
            return true;
        }
        if (ch.TargetMachines.Length > 0 && Radical.IndexOf(ch.TargetMachines, "All") == -1 && Radical.IndexOf(ch.TargetMachines, this.CurrentMachine) == -1)
        {
            return false;
        }
        if (minBet > 0 && this.LastBet < minBet)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Progress is refused when the machine or bet rule fails, when the daily set is already done
    /// in daily mode, or when the challenge is already completed. Reaching the goal fires only
    /// OnChallengeCompleted; otherwise a milestone check may fire OnChallengeInterval, followed by
    /// OnChallengeProgress.
    /// </summary>
    public void AddProgress(Engine.User user, Challenge ch, int progressAmount = 1, UILogic ui = null)
    {
        if (!this.IsProgressEligible(user, ch))
        {
            return;
        }

        if (this.IsDailyChallengesCompleted(user) && UserManager.Instance.GetExperiment("DailyChallenges") == 1)
        {
            return;
        }

        ChallengeData userChallenge = this.FetchOrCreateUserData(user, ch);
        if (userChallenge.Completed)
        {
            return;
        }

        double oldProgress = userChallenge.Progress;

        userChallenge.Progress += progressAmount;

        double goal = CalculateGoal(user, ch);

        if (userChallenge.Progress >= goal && !userChallenge.Completed)
        {
            userChallenge.Completed = true;
            // Stored in UTC, except in daily mode, where a local-time cooldown overwrites it with
            // local time.
            userChallenge.CompletedTime = DateTime.UtcNow;
            if (UserManager.Instance.GetExperiment("DailyChallenges") == 1)
            {
                Condition cond = ch.Conditions.FirstOrDefault(co => co is CooldownCondition);
                if (cond != null && ((CooldownCondition)cond).UseLocalTime)
                {
                    userChallenge.CompletedTime = DateTime.Now;
                }
                UpdateDailyProgress(user, ch, ui, userChallenge);
            }
            if (this.OnChallengeCompleted != null)
            {
                this.OnChallengeCompleted(ch);
            }
        } else
        {
            // Interval example: interval 10, old progress 8, adding 3: 8 % 10 + 3 = 11 ≥ 10, so it
            // passes. Percent example: goal 200, percent 25, old 40 (20%), adding 15 (7.5%): 20 %
            // 25 + 7.5 = 27.5 ≥ 25, so it passes.
            bool progIntPassed = (ch.MilestoneInterval > 0 && ((oldProgress % ch.MilestoneInterval) + progressAmount >= ch.MilestoneInterval))
                || (ch.MilestonePercent > 0 && (((oldProgress / goal) * 100) % ch.MilestonePercent) + (((double)progressAmount / goal) * 100) >= ch.MilestonePercent);
            if (progIntPassed && this.OnChallengeInterval != null)
            {
                this.OnChallengeInterval(ch, oldProgress, userChallenge.Progress);
            }
            if (this.OnChallengeProgress != null)
            {
                this.OnChallengeProgress(ch, oldProgress, userChallenge.Progress);
            }


        }
    }

    /// <summary>
    /// Refreshes the machine's daily display when a UI exists. For a completed BuyCredits challenge
    /// it counts completed repeatable challenges among ActiveChallenges, which excludes redeemed
    /// ones. Once that count reaches the configured required number it queues the daily summary
    /// dialog; otherwise it queues the single-challenge dialog.
    /// </summary>
    private void UpdateDailyProgress(Engine.User user, Challenge ch, UILogic ui, ChallengeData challengeData)
    {
        ClassicMachineSpecificUI uiMachine = ui != null ? (ClassicMachineSpecificUI)ui.CurrentSlotMachineUI : null;
        if (uiMachine != null)
        {
            uiMachine.UpdateDailyChallenges();
        }
        //Special case for buy credits challenge if it's completed
        if (ch is BuyCreditsChallenge)
        {
            bool dailyComplete = false;
            int count = 0;
            foreach (Challenge activeChallenge in ActiveChallenges)
            {
                if (user.Challenges.ContainsKey(activeChallenge.Key))
                {
                    if (activeChallenge.Repeatable && user.Challenges[activeChallenge.Key].Completed)
                    {
                        count += 1;
                        if (count >= GameConfig.Instance.ManagedGameConfig.DailyChallengeRequiredNum && ui != null)
                        {
                            TimedChallengeDialogDaily dialog = ui.DialogManager.CreateAndQueueDialog<TimedChallengeDialogDaily>("TimedChallengeDialogDaily", false, "DialogPrefabs/");
                            dialog.Init("BuyCredits", ui);
                            dailyComplete = true;
                            break;
                        }
                    }
                }
            }
            if (!dailyComplete && ui != null)
            {
                TimedChallengeDialog dialog = ui.DialogManager.CreateAndQueueDialog<TimedChallengeDialog>("TimedChallengeDialog", false, "DialogPrefabs/");
                dialog.Init(ch, "BuyCredits", false);
            }
        }
    }

    public double GetProgress(Engine.User user, Challenge ch)
    {
        ChallengeData userChallenge = this.FetchOrCreateUserData(user, ch);
        return userChallenge.Progress;
    }

    /// <summary>
    /// Returns null unless the challenge is completed and not yet redeemed, so a second call grants
    /// nothing. The Redeemed flag is set before the reward is granted. Only Credits rewards go into
    /// heartbeat inflow, and the completed counter is raised on the current user.
    /// </summary>
    public Resource Redeem(Engine.User user, Challenge ch)
    {
        ChallengeData userChallenge = this.FetchOrCreateUserData(user, ch);
        if (!userChallenge.Completed || userChallenge.Redeemed)
        {
            return null;
        }

        userChallenge.Redeemed = true;

        Resource reward = this.CalculateReward(user, ch);

        user.UpdateResource(reward);
        if (reward.Name == "Credits")
        {
            StatsManager.Instance.AppendHeartbeatStatsData(HeartbeatDataKeys.Inflow, HeartbeatDataKeys.TimedChallenge, reward.Count);
        }

        UserManager.Instance.User.Stats.ChallengesCompleted++;
        if (this.OnChallengeRedeemed != null)
        {
            this.OnChallengeRedeemed(ch);
        }

        StatsManager.Instance.LogEvent(EventId.challengeCompleted, this.GetStatParams(user, ch));
        return reward;
    }

    /// <summary>
    /// Returns the existing record when there is one. Otherwise it creates a record whose start
    /// progress and reward come from the current goal tier, with a cooldown deadline of now plus
    /// the condition's hours in the condition's clock, and MinValue when there is no cooldown. The
    /// tier is fixed when the record is created.
    /// </summary>
    public ChallengeData FetchOrCreateUserData(Engine.User user, Challenge ch)
    {
        if (user.Challenges.ContainsKey(ch.Key))
        {
            return user.Challenges[ch.Key];
        }

        DateTime cooldownTime = DateTime.MinValue;
        DateTime nextCooldownTime = DateTime.MinValue;

        CooldownCondition coolCondition = (CooldownCondition)ch.Conditions.FirstOrDefault(co => co is CooldownCondition);
        if (coolCondition != null)
        {
            cooldownTime = DateTime.Now;

            if (!coolCondition.UseLocalTime)
            {
                cooldownTime = DateTime.UtcNow;
            }

            nextCooldownTime = cooldownTime.AddHours(coolCondition.Hours);
        }

        int goalTier = this.CalculateGoalTier(user);

        // Math.Min clamps the tier to the last entry. Example: tier 2 with two rewards uses index
        // 1. An empty list gives index -1 and throws, so every list must have at least one entry.
        user.Challenges[ch.Key] = new ChallengeData()
        {
            Key = ch.Key,
            Progress = ch.StartProgress[Math.Min(goalTier, ch.StartProgress.Count - 1)],
            GoalTier = goalTier,
            Completed = false,
            CompletedTime = DateTime.MinValue,
            CooldownTime = ch.CooldownTime,
            NextCoolTimeDate = nextCooldownTime,
            Redeemed = false,
            Failed = false,
            ChallengeName = ch.ChallengeName,
            Badge = ch.Badge,
            Reward = ch.Rewards[Math.Min(goalTier, ch.Rewards.Count - 1)]
        };
        // The record is stored before logging because GetStatParams calls back into this method;
        // it then finds the record instead of creating it again.
        StatsManager.Instance.LogEvent(EventId.challengeActive, this.GetStatParams(user, ch));
        return user.Challenges[ch.Key];
    }

    public Resource CalculateReward(Engine.User user, Challenge ch)
    {
        ChallengeData userChallenge = this.FetchOrCreateUserData(user, ch);
        // Uses the tier stored on the record, clamped as in FetchOrCreateUserData. Example:
        // GoalTier 1 with three rewards uses index 1.
        return ch.Rewards[Math.Min(userChallenge.GoalTier, ch.Rewards.Count - 1)];
    }

    public double CalculateMinBet(Engine.User user, Challenge ch)
    {
        ChallengeData userChallenge = this.FetchOrCreateUserData(user, ch);
        return ch.MinBets[Math.Min(userChallenge.GoalTier, ch.MinBets.Count - 1)];
    }

    public double CalculateGoal(Engine.User user, Challenge ch)
    {
        ChallengeData userChallenge = this.FetchOrCreateUserData(user, ch);
        return ch.Goals[Math.Min(userChallenge.GoalTier, ch.Goals.Count - 1)];
    }

    public double CalculateStartProgress(Engine.User user, Challenge ch)
    {
        ChallengeData userChallenge = this.FetchOrCreateUserData(user, ch);
        return ch.StartProgress[Math.Min(userChallenge.GoalTier, ch.StartProgress.Count - 1)];
    }

    /// <summary>
    /// Restarts every repeatable challenge in the unfiltered list, skipping any whose downtime
    /// condition is currently invalid. Progress goes back to the start value for the current tier,
    /// completion and redemption are cleared, and a new cooldown runs from now. The daily flag is
    /// cleared only if at least one challenge was reset. Unsetting the random selection makes the
    /// next GetChallenges draw again, and SetRandomizeChallenges then clears the cached subset.
    /// </summary>
    public void ResetDailyChallenge(Engine.User user)
    {
        int goalTier = this.CalculateGoalTier(user);
        foreach (Challenge ch in GetChallengesUnfiltered())
        {
            if (ch.Repeatable)
            {
                Condition downtimeCond = ch.Conditions.FirstOrDefault(co => co is DownTimeCondition);
                if (downtimeCond != null && !((DownTimeCondition)downtimeCond).IsValid())
                {
                    continue;
                }
                Condition cond = ch.Conditions.FirstOrDefault(co => co is CooldownCondition);
                CooldownCondition coolCondition = (CooldownCondition)cond;
                DateTime cooldownTime = DateTime.Now;

                DateTime nextCooldownTime = DateTime.MinValue;

                if (coolCondition != null)
                {
                    if (!coolCondition.UseLocalTime)
                    {
                        cooldownTime = DateTime.UtcNow;
                    }
                    nextCooldownTime = cooldownTime.AddHours(coolCondition.Hours);
                }

                ChallengeData userChallenge = this.FetchOrCreateUserData(user, ch);
                userChallenge.Progress = ch.StartProgress[Math.Min(goalTier, ch.StartProgress.Count - 1)];
                userChallenge.Completed = false;
                userChallenge.Redeemed = false;
                userChallenge.CooldownTime = ch.CooldownTime;
                userChallenge.NextCoolTimeDate = nextCooldownTime;
                user.UnsetFlag("DailyCompleted");
            }
        }
        if (IsRandomizedChallengesEnabled())
        {
            UserManager.Instance.User.UnsetString(RANDOMIZE_CHALLENGES_KEY);
        }
    }

    /// <summary>
    /// Counts only challenges in the GetChallenges set, so with randomization on, completions
    /// outside the drawn subset are not included.
    /// </summary>
    public int GetCompletedRepeatableChallenges(Engine.User user)
    {
        int numCompleted = 0;
        foreach (Challenge ch in GetChallenges())
        {
            if (ch.Repeatable)
            {
                if (user.Challenges.ContainsKey(ch.Key) && user.Challenges[ch.Key].Completed)
                {
                    numCompleted += 1;
                }
            }
        }
        return numCompleted;
    }

    public void SetDailyChallengesCompleted(Engine.User user)
    {
        user.SetFlag("DailyCompleted");
    }

    public bool IsDailyChallengesCompleted(Engine.User user)
    {
        return user.HasFlag("DailyCompleted");
    }

    /// <summary>
    /// Challenges without a user record are skipped, so one that was never started is not treated
    /// as in progress.
    /// </summary>
    public Challenge GetFirstInProgressChallenge(Engine.User user)
    {
        foreach (Challenge ch in GetChallenges())
        {
            if (ch.Repeatable)
            {
                if (user.Challenges.ContainsKey(ch.Key) && !user.Challenges[ch.Key].Completed)
                {
                    return ch;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Adds one progress to each active BuyCredits challenge.
    /// </summary>
    public void UpdatePurchaseChallenge(UILogic ui, Engine.User user, bool isPurchased)
    {
        foreach (Challenge activeChallenge in ActiveChallenges)
        {
            if (activeChallenge is BuyCreditsChallenge)
            {
                AddProgress(user, activeChallenge, 1, ui);
            }
        }
    }

    /// <summary>
    /// The first call for an id starts a load and caches it. If the texture is already loaded the
    /// sprite switches at once; otherwise a completion handler switches it later. Each call made
    /// while the load is still pending adds its own handler for its sprite.
    /// </summary>
    public void DisplayChallengeImage(string id, tk2dSprite sprite)
    {
        if (!this.BadgeImages.ContainsKey(id))
        {
            RemoteTexture remoteTexture = this.AssetManager.Load<RemoteTexture>(CHALLENGE_PIC_URL_BASE + id, 0, 10);
            this.BadgeImages[id] = remoteTexture;
        }

        if (this.BadgeImages[id].Texture != null)
        {
            if (sprite != null)
            {
                Tk2dUtil.SwitchToTexture(sprite, this.BadgeImages[id].Texture);
            }
        }
        else
        {
            this.BadgeImages[id].OnComplete += delegate(RemoteAsset remoteAsset)
            {
                if (remoteAsset != null && ((RemoteTexture)remoteAsset).Texture != null && sprite != null)
                {
                    Tk2dUtil.SwitchToTexture(sprite, ((RemoteTexture)remoteAsset).Texture);
                }
            };
        }
    }

    public Dictionary<string, ChallengeData> GetBadges(Dictionary<string, ChallengeData> data)
    {
        // Builds a new dictionary holding only completed records that have a badge; the input is
        // left unchanged.
        return data.Where(kvp => kvp.Value.Completed && kvp.Value.Badge != null).ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
    }

    /// <summary>
    /// Maps the VIP tier onto goal tiers: no VIP config or VIP tier 0 gives 0, tiers 1 and 2 give
    /// 1, and any other value gives 2.
    /// </summary>
    protected int CalculateGoalTier(Engine.User user)
    {
        VIPConfig config = PlatformConstants.GetConfig<VIPConfig>();
        if (config == null)
        {
            return 0;
        }

        int vipTier = user.CalculateVIPTier(config.Tiers);

        if (vipTier == 0)
        {
            return 0;
        }
        else if (vipTier == 1 || vipTier == 2)
        {
            return 1;
        }
        return 2;
    }

    /// <summary>
    /// Builds the analytics payload shared by the active, failed and completed events. It may
    /// create the user record. The daily completed count is filled only in daily mode, and minLevel
    /// is 1 when there is no level condition.
    /// </summary>
    protected Dictionary<string, object> GetStatParams(Engine.User user, Challenge ch)
    {
        ChallengeData userChallenge = FetchOrCreateUserData(user, ch);
        Resource reward = CalculateReward(user, ch);
        PlayerLevelCondition playerLevelCond = ch.Conditions.OfType<PlayerLevelCondition>().FirstOrDefault();
        int numCompleted = 0;
        if (UserManager.Instance.GetExperiment("DailyChallenges") == 1)
        {
            numCompleted = GetCompletedRepeatableChallenges(user);
        }
        Dictionary<string, object> statsParams = new Dictionary<string, object>
        {
            {"challengeTier", userChallenge.GoalTier },
            {"challengeType", ch.Type },
            {"challengeGoal", CalculateGoal(user, ch) },
            {"challengeName", ch.Key },
            {"rewardType", reward.Name },
            {"rewardAmount", reward.Count },
            {"startProgress", CalculateStartProgress(user, ch) },
            {"minBet", CalculateMinBet(user, ch) },
            {"minLevel", playerLevelCond != null ? playerLevelCond.MinLevel : 1 },
            {"totalDailyChallengesCompletedToday ", numCompleted }
        };

        return statsParams;
    }
}
