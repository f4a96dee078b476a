/*
 * Collects player, session, purchase and gameplay data and sends it as analytics events through a
 * lazily created singleton. Every event goes through LogEvent, which adds a "sum" parameter and
 * builds user properties with AppendSegmentationStats. It then calls the two optional hooks and
 * hands both dictionaries to RocketAmplitude. SessionStart decides whether a new session began,
 * after a fresh install or after more than SESSION_TIMEOUT seconds since the time SessionEnd
 * stamped. On a new session it flushes the previous session's economy totals, refreshes the cached
 * session-start stats and fires the start-of-session events. The FTUE counters and the three
 * heartbeat dictionaries keep in-memory state between calls, which other callers read and clear.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Engine;

using RTTournaments;
using Facebook.Unity;

using com.adjust.sdk;

public class StatsManager
{
    private static StatsManager instance;
    
    /// <summary>
    /// Measured in seconds against the gap between now and the user's LastPossibleSessionEnd in
    /// SessionStart. It is public and static, so it can be changed at runtime for every caller.
    /// </summary>
    public static long SESSION_TIMEOUT = 30;	// player is logged out after 30 seconds of inactivity!

    /// <summary>
    /// Init does work only while this flag and InitializedByLoad are both false. SessionStart
    /// clears this flag to force Init to run again after a timeout.
    /// </summary>
    private bool Initialized; // has real initialization completed?
    /// <summary>
    /// Set only when an Init call actually ran with byLoad true. While it stays true, later Init
    /// calls return without doing anything.
    /// </summary>
    private bool InitializedByLoad; // has initialization been done by a load call instead of app start?
    
    private StatsManager()
    {
    }
    
    public string GameLocation 
    {
        get;
        set;
    }
    
    // added to easily allow an extra nonSoomla logevent call let 3rd parties hop into stats events
    public Action<string, Dictionary<string, object>> LogEventHook
    {
        // LogEvent invokes this with the event's own parameter dictionary after "sum" has been
        // added. Keys a subscriber adds, as LogSeedStats does, are therefore sent to Amplitude
        // with the event.
        get;
        set;
    }
    
	public Action<string, Dictionary<string, object>> UserPropertyHook
    {
        // LogEvent invokes this with the segmentation dictionary just before it is set as
        // Amplitude user properties. Subscribers see the same object that gets sent.
        get;
        set;
    }

	// use this instead of a constructor, to initialize the analytics services once everything is set
    // up, and you're ready to fire it up
	public void Init(bool byLoad = false)
	{
		// If it's already been loaded, probably from a dev tool, ignore
		if (!Initialized && !InitializedByLoad) {
			// Amplitude is set up only when an AmplitudeConfig exists. Without one, this block is
			// skipped but the flags below are still set, so Init is not retried.
			AmplitudeConfig ampConfig = PlatformConstants.GetConfig<AmplitudeConfig>();
			if(ampConfig != null) {
				// initialize amplitude with the API key & use User Advertising ID
				string apiKey = ampConfig.Key;
				bool logging = false;
				// The ad-ID call comes before init, and startSession comes after it. Logging is
				// switched off last.
				RocketAmplitude.Instance.UseAdID();
				RocketAmplitude.Instance.init(apiKey);
                RocketAmplitude.Instance.startSession();
				RocketAmplitude.Instance.logging = logging;
			}
			
			// Both flags are written even when no Amplitude config exists, so a later call with
			// the same state does nothing.
			Initialized = true;
			InitializedByLoad = byLoad;
		}
	}
	
	// singleton - do not allow direct access to the constructor!
	public static StatsManager Instance
	{
		get
		{
			// The instance is created on first access. The private constructor leaves this getter
			// as the only way to obtain one.
			if (instance == null)
				instance = new StatsManager();
			
			return instance;
		}
	}

#region Outside Stuff
	// SET the users id in the analytics agent
	public void SetUserId(string userId) {
		// The user id is forwarded only when Amplitude is configured, which matches the condition
		// Init uses.
		AmplitudeConfig ampConfig = PlatformConstants.GetConfig<AmplitudeConfig>();
		if(ampConfig != null) {
			RocketAmplitude.Instance.setUserId(userId);
		}
	}
	
	public void SetAge(int age) 
	{
	}
	
	public void SetGender(int gender) 
	{
	}
#endregion
	
#region Soomla GA
	// an event with no parameters!
	public void QuickEvent(string eventName, bool primary = false) 
	{
		// LogEvent calls Add("sum", ...) on the dictionary it receives, so each call needs a fresh
		// empty dictionary. A reused one that already holds "sum" would throw ArgumentException.
		LogEvent(eventName, new Dictionary<string, object>(), false, 0, primary, 0);
	}
#endregion

	// this is the first number of spins we capture FTUE events for - this ensures they don't accidentally
	// get abused as a kazillion times!
	public List<string> TrackedFTUEMilestones = new List<string>();
    /// <summary>
    /// Each milestone name fires at most once, as long as it stays in TrackedFTUEMilestones.
    /// Nothing fires unless TrackFTUE is on.
    /// </summary>
    public void FTUEMilestone(string eventName)
    {
        if (TrackFTUE && !TrackedFTUEMilestones.Contains(eventName))
        {
            Milestone(eventName);
            TrackedFTUEMilestones.Add(eventName);
        }
    }

    /// <summary>
    /// In this class only NewInstall sets this to true. The FTUE counters below therefore count
    /// only on an instance that saw a fresh install, and they live on this object rather than on
    /// the user's Stats.
    /// </summary>
    public bool TrackFTUE;
	private int FTUESpinCount;
	private int FTUEBigWinCount;
	private int FTUEFreeSpinCount;
	private int FTUEBonusCount;

	private double FTUEHighestCredits = 1;
    public void FTUESpin()
    {
        if (TrackFTUE)
        {
            FTUESpinCount++;
            // Milestones fire every 15th spin up to 300. Spins 15, 30, …, 300 produce
            // "ftue_spins_15" through "ftue_spins_300", twenty events in all, and spin 301 onward
            // produces none.
            if (FTUESpinCount % 15 == 0 && FTUESpinCount > 0 && FTUESpinCount <= 300)
                FTUEMilestone("ftue_spins_" + FTUESpinCount);
        }
    }
    public void FTUEBigWin()
    {
        if (TrackFTUE)
        {
            FTUEBigWinCount++;
            // Only the first ten big wins each produce a milestone, "ftue_bigwin_1" through
            // "ftue_bigwin_10". The counter keeps rising after that but fires nothing.
            if (FTUEBigWinCount <= 10)
                FTUEMilestone("ftue_bigwin_" + FTUEBigWinCount);
        }
    }
    public void FTUEFreeSpin()
    {
        if (TrackFTUE)
        {
            FTUEFreeSpinCount++;
            // Follows the same rule as big wins: free spins 1 to 10 each produce
            // "ftue_freespin_N".
            if (FTUEFreeSpinCount <= 10)
                FTUEMilestone("ftue_freespin_" + FTUEFreeSpinCount);
        }
    }
    public void FTUEBonus()
    {
        if (TrackFTUE)
        {
            FTUEBonusCount++;
            // Follows the same rule for bonuses: bonuses 1 to 10 produce "ftue_bonus_N".
            if (FTUEBonusCount <= 10)
                FTUEMilestone("ftue_bonus_" + FTUEBonusCount);
        }
    }
    public void Milestone(string eventName)
    {
    }

    // convert all the parameters into strings - data from soomla's server is all strings, so this makes format consistency easier
	public Dictionary<string, string> ConvertParamsToString(Dictionary<string, object> parameters, int maxParams = 0)
	{
		// Values are turned into strings with ToString(). Entries whose value is null are logged
		// as errors and left out of the result.
		Dictionary<string, string> ret = new Dictionary<string, string>();

		int count = 0;
		foreach(KeyValuePair<string, object> entry in parameters)
		{
			if(entry.Key == null || entry.Value == null)
				Debug.LogError( string.Format("Stats Null Param: key - {0}", entry.Key));
			else
				ret[entry.Key] = entry.Value.ToString();
			// Skipped null entries still count toward maxParams. A maxParams of 0 or below means
			// no limit.
			if(maxParams > 0 && ++count > maxParams)
				break;
		}

		return ret;
	}

	// log an event to the analytics platforms
	public void LogEvent(string eventName, Dictionary<string, object> parameters, bool isTimed = false, long CLV = 0, bool primary = false, double sum = 0)
	{
		// This changes the caller's dictionary. Because it uses Add, passing a dictionary that
		// already has a "sum" key throws before anything is sent.
		parameters.Add("sum", sum); // primary events feed into our quickview, so we want to always sum up user points for that!

		// Segmentation goes into its own dictionary and is sent as user properties, not mixed into
		// the event parameters.
		Dictionary<string, object> segmentationStats = new Dictionary<string, object>();
		try
		{
			// Only NullReferenceException is caught here. A partly filled segmentation dictionary
			// is still sent, while any other exception stops the event.
			AppendSegmentationStats(segmentationStats);
		}
		catch(System.NullReferenceException e)
		{
		    Debug.LogError("Segmentation data NullReferenceError: " +e);
		}
        // The hooks run before the Amplitude calls, so any change they make to parameters or
        // segmentationStats is included in what is sent.
        if (LogEventHook != null)
        {
            LogEventHook(eventName, parameters);
        }
		if(UserPropertyHook != null)
		{
			UserPropertyHook(eventName, segmentationStats);
		}
		// User properties are set first, then the event is logged.
		RocketAmplitude.Instance.setUserProperties(segmentationStats);
        RocketAmplitude.Instance.logEvent(eventName, parameters);
	}
	
	// Session start updates!
	public void SessionStart()
	{
		// Expects UserManager to already hold a loaded user, because user.Stats is read without a
		// null check.
		User user = UserManager.Instance.User;
		bool isNewSession = false;
		// A null InstallDate marks the very first session. NewInstall stamps InstallDate, and the
		// InstallDate.Value reads further down depend on that.
		if (user.Stats.InstallDate == null) {	// very first session!
			NewInstall();
			isNewSession = true;
		}

		// For example, a LastPossibleSessionEnd 45 s ago exceeds the 30 s default and starts a new
		// session, while 20 s ago continues the current one. A null end time, without a fresh
		// install, never counts as a new session.
		if (user.Stats.LastPossibleSessionEnd != null && (DateTime.UtcNow - user.Stats.LastPossibleSessionEnd.Value).TotalSeconds > SESSION_TIMEOUT) {
			isNewSession = true;
			// Clearing Initialized lets Init restart Amplitude. If the earlier Init came from a
			// load, InitializedByLoad is still true, so Init returns at once and both flags end up
			// false for the next call.
			Initialized = false;
			Init(false);
			InitializedByLoad = false;
		}

		// Removing before adding leaves exactly one LogSeedStats subscription, however many times
		// SessionStart runs.
		LogEventHook -= LogSeedStats;
		LogEventHook += LogSeedStats;

		if (isNewSession) {
			// if they were bounced out of an experiment, end it
			if (UserManager.Instance.GetExperiment("Purchase_Protection") > 0)
				PlatformConstants.PurchaseManager.EndPurchaseProtection();

			// The previous session's economy totals are sent here if they were never flushed,
			// since SessionEnd does not send them. SendSessionEndData marks them flushed, and the
			// next line re-arms the flag for the new session.
			if (!user.Stats.SessionDataFlushed) {
				SendSessionEndData();
			}

			user.Stats.SessionDataFlushed = false;
			user.Stats.HasSpunOnceThisSession = false;

			// Refreshed before the events below, so every event logged from here on carries this
			// session's cached start values through AppendSegmentationStats.
			SetSessionStartStats();

			ConfigManager.Instance.CheckInterventionStatus();

			//count a new session
            user.GetResource("Sessions").Count += 1.0f;

            // Snapshots the credit balance the new session starts with.
            UserManager.Instance.SessionStartingCredits = UserManager.Instance.User.Credits;
			int stageID = user.Level.LevelNum;
			if (StageManager.Instance.Stages != null && StageManager.Instance.Stages.Count > 0) {
                // With no stages, the player's level number is used. Otherwise it is the active
                // stage's ID, or one past the last stage when none is active; for example, stages
                // 1 to 5 with none active gives 6.
                stageID = (StageManager.Instance.GetActiveStage() != null) ? StageManager.Instance.GetActiveStage().ID : StageManager.Instance.Stages.Last().ID + 1;
			}

			// Collect all the start session stats into a bottleneck log
			List<PromotionEvent> events = GameEventManager.Instance.ActivePromotionEvents(true);
			List<string> activeEventNames = new List<string>();
			if (events != null) {
				events.ForEach(ae => activeEventNames.Add(ae.Key));
			}
			
			// The installWeek and playerTenure entries read InstallDate.Value, which NewInstall
			// guarantees on a first session. "activeEvents" holds the list object itself, not
			// strings.
			Dictionary<string, object> sessionStats = new Dictionary<string, object>() {
				{ "level", stageID.ToString() },
                { "UserID", user.UserID },
                { "levelBucket", getLevelBucket(user.Level.LevelNum) },
				{ "installWeek", GetWeekOf(Util.ToPST(user.Stats.InstallDate).Value.Date).ToString("d") },
				{ "payerStatus", user.Stats.PayerStatus.ToString() },
				{ "payerStatusVerified", user.Stats.PayerStatusVerified.ToString() },
				{ "playerTenure", Math.Floor((DateTime.UtcNow - user.Stats.InstallDate.Value).TotalDays).ToString() },
				{ "totalCredits", user.Credits.ToString() },
                { "totalCreditsBucket", getCreditsBucket(user.Credits) },
                { "pendingIncentives", user.PendingIncentives.Count.ToString() },
				{ "currentSpins", user.GetResource(Engine.Machine.LobbyWheelMachine.SpinAmountKey).Count},
				{ "activeEvents", events },
            };

			VIPConfig vipConfig = PlatformConstants.GetConfig<VIPConfig>();
			if(vipConfig != null) {
				sessionStats["vipTier"] = user.CalculateVIPTier(vipConfig.Tiers);
				sessionStats["vipPoints"] = user.GetVIPPoints();
			}

			GameEvent activeEvent = GameEventManager.Instance.ActiveEvent;
			if(activeEvent != null) {
				sessionStats["activeEvent"] = activeEvent.Key;
			}

			// Adds a "machineLevel_<bundle>" entry for each configured bundle that also appears in
			// the lobby layout.
			foreach(BundleDescription bundle in ConfigManager.Instance.Bundles) {
				LobbyItem item = ConfigManager.Instance.LobbyLayout.Find(m => m.Name == bundle.Name);
				if(item != null) {
					sessionStats["machineLevel_" + bundle.Name] = item.Level;
				}
			}

			// we also need the App link to incorporate the FB segmentations!
			FB.GetAppLink((IAppLinkResult result) => {
				// The callback runs asynchronously, so startSessionPlayerInfo may be logged after
				// the events sent later in this method. Url is preferred over TargetUrl, and a
				// found link is also stored in IncentiveManager.DefferedAppLink.
				if(result != null && string.IsNullOrEmpty(result.Error)) {
					string deeplink = string.IsNullOrEmpty(result.Url) ? result.TargetUrl : result.Url;
					if(!string.IsNullOrEmpty(deeplink)) {
						IncentiveManager.DefferedAppLink = deeplink;
						sessionStats["deepLink"] = deeplink;
						// Returning here ensures the event is logged once, with the direct app
						// link, and skips the deferred lookup.
						LogEvent("startSessionPlayerInfo", sessionStats, false, 0, true);
						return;
					}
				}

				//in case we didnt find it in that call, run the deferred app link call instead
				FB.Mobile.FetchDeferredAppLinkData((IAppLinkResult defferedResult) => {
					// When neither lookup yields a link, the event is still logged once, only
					// without "deepLink".
					if(defferedResult != null && string.IsNullOrEmpty(defferedResult.Error)) {
						string deeplink = string.IsNullOrEmpty(defferedResult.Url) ? defferedResult.TargetUrl : defferedResult.Url;
						if(!string.IsNullOrEmpty(deeplink)) {
							IncentiveManager.DefferedAppLink = deeplink;
							sessionStats["deepLink"] = deeplink;
						}
					}

					LogEvent("startSessionPlayerInfo", sessionStats, false, 0, true);
				});
			});

			// purchase history
			if(user.Stats.PayerStatus) {
				// Sent only for users marked as payers by TrackPurchase.
				LogEvent("startSessionPurchaseHistory", new Dictionary<string, object>{
					{ "totalPurchased", user.Stats.SumPurchases.ToString() },
					{ "firstPurchasePrice", user.Stats.FirstPurchasePrice.ToString() },
					{ "totalTransactions", user.Stats.TotalTransactions.ToString() },
					{ "totalSpend", user.Stats.TotalSpend.ToString() }
				}, false, 0, true);
			}

			// New Day Checker!
			if(user.Stats.LastPlayed != null) {
				TimeSpan span = DateTime.UtcNow - user.Stats.LastPlayed.Value;
				// Logged only after more than 7 days away. For example, 10 days gives bucket "7d"
				// and 45 days gives "30d".
				if(span.TotalDays > 7) {
					LogEvent("reactivate", new Dictionary<string, object>{
						{ "lastPlayed", span.TotalDays.ToString() },
						{ "reactivateBucket", span.TotalDays > 30 ? "30d" : "7d" },
						{ "reactivationWeek", GetWeekOf(Util.ToPST(DateTime.UtcNow)).ToString("d") },
						{ "reactivationDay", Util.ToPST(DateTime.UtcNow).ToString("d") }
					});
				}

				// if they haven't played in a day, wipe out their daily bonus count so it will reset properly
				double diffDays = Math.Floor((Util.ConvertToLocal(DateTime.UtcNow) - DateTime.MinValue).TotalDays) - Math.Floor((Util.ConvertToLocal(user.Stats.LastPlayed.Value) - DateTime.MinValue).TotalDays);
				// diffDays counts calendar-day boundaries in local time, not 24-hour spans. Last
				// play at 23:50 and a new session at 00:10 the next day gives 1, which resets the
				// daily bonus count.
				if(diffDays >= 1) {
					user.GetResource("Daily_Bonus_Collected").Count = 0;
				}

				// if they haven't played in 2 days, wipe out their concurrent days played counter too!
				if(diffDays >= 2) {
					// At 2 or more day boundaries the streak resets to 0. It is incremented again
					// below on the first session of the day, so it restarts at 1.
					user.GetResource("Concurrent_Days_Played").Count = 0;
				}

				// Cleared on every new session that has a previous LastPlayed, whatever the gap.
				user.GetResource("TangoGiftReceived").Count = 0;
			}

			// Inform Analytics of the instant session-based update using a SessionStartToken
			AdjustConfig adjustConfig = PlatformConstants.GetConfig<AdjustConfig>();
			// The session event is sent only when an AdjustConfig exists.
			if (adjustConfig != null) {
				string token = adjustConfig.SessionStartToken;
				AdjustEvent sessionEvent = new AdjustEvent(token);
				Adjust.trackEvent(sessionEvent);
			}
			
			// True once per calendar day as converted by Util.ToPST. LastPlayedDay is set inside
			// this block, so a second session on the same day skips it.
			if(user.Stats.LastPlayedDay == null || Util.ToPST(DateTime.UtcNow).Date != Util.ToPST(user.Stats.LastPlayedDay.Value).Date) {
				LogEvent("firstSessionPlayerInfo", new Dictionary<string, object> {
					{ "level", user.Level.LevelNum.ToString() },
					{ "UserID", user.UserID },
					{ "levelBucket", getLevelBucket(user.Level.LevelNum) },
					{ "installWeek", GetWeekOf(Util.ToPST(user.Stats.InstallDate).Value.Date).ToString("d") },
					{ "payerStatus", user.Stats.PayerStatus.ToString() },
					{ "payerStatusVerified", user.Stats.PayerStatusVerified.ToString() },
					{ "playerTenure", Math.Floor((DateTime.UtcNow - user.Stats.InstallDate.Value).TotalDays).ToString() },
					{ "totalCredits", user.Credits.ToString() },
					{ "totalCreditsBucket", getCreditsBucket(user.Credits) },
					{ "pendingIncentives", user.PendingIncentives.Count.ToString() }
                }, false, 0, true);

                // The suffix is whole days since install. For example, 3.5 days gives
                // "retained_d3".
                Instance.Milestone("retained_d" + Math.Floor((DateTime.UtcNow - user.Stats.InstallDate.Value).TotalDays).ToString());

                if (user.Stats.PayerStatus) {
					LogEvent("firstSessionPurchaseHistory", new Dictionary<string, object> {
						{ "totalPurchased", user.Stats.SumPurchases.ToString() },
						{ "firstPurchasePrice", user.Stats.FirstPurchasePrice.ToString() },
						{ "totalTransactions", user.Stats.TotalTransactions.ToString() },
						{ "totalSpend", user.Stats.TotalSpend.ToString() }
					}, false, 0, true);
				}

				user.Stats.LastPlayedDay = DateTime.UtcNow;
				// Runs after the possible reset to 0 above, so a streak broken by two or more days
				// restarts at 1.
				user.GetResource("Concurrent_Days_Played").Count++;

				// The grace-day balance drops by one per played day and never goes below zero
				// here. TrackPurchase adds to it.
				if(user.GetResource("ManagedGraceDays").Count > 0) {
					user.GetResource("ManagedGraceDays").Count--;
				}
			}

			// Incremented once per new session, not once per day.
			user.GetResource("RatingSessionDays").Count++;
			// Updated only after the reactivation and day-boundary checks above, which need the
			// previous value.
			user.Stats.LastPlayed = DateTime.UtcNow;

			// see if we need to upper band bump the user
			if(GameConfig.Instance.ManagedGameConfig.ManagedUpperBandDailyBumpTime > 0) {
				string key = "LastManagedUpperBandDailyBump";
				DateTime? lastBump = user.GetDate(key);
				if(!lastBump.HasValue) {
					user.SetDate(key, DateTime.UtcNow);
				} else {
					DateTime? nextBump = lastBump + TimeSpan.FromMinutes(Engine.GameConfig.Instance.ManagedGameConfig.ManagedUpperBandDailyBumpTime);
					// do we need to bump?
					if(nextBump.HasValue && nextBump.Value < DateTime.UtcNow){
						user.GetResource("SpinsSinceUpperBand").Count += Engine.GameConfig.Instance.ManagedGameConfig.ManagedUpperBandDailyBump;
						user.SetDate(key, DateTime.UtcNow);
					}
				}
			}

        } else {
			// not a new session

			if (UserManager.Instance.UpdatedThisSession) {
				// The flag is cleared before calling Updated, so a continued session reacts to it
				// only once.
				UserManager.Instance.UpdatedThisSession = false;
				Updated();
			}
		}
	}

	// session data has to be split to be chronologically correct. We'll just mash it together later while analyzing for consistency.
	public void SendSocialData() {
		// Logged users get friend counts, where connected friends are those marked Installed.
		// Users not logged in send only fbConnected "false".
		if (FB.IsLoggedIn) {
			int numFriends = 0;
			int numConnectedFriends = 0;
			foreach (string fbID in UserManager.Instance.User.FBFriends.Keys) {
				if(UserManager.Instance.User.FBFriends[fbID].Installed) {
					numConnectedFriends++;
				}
				numFriends++;
			}

			LogEvent("startSessionSocialData", new Dictionary<string, object>{
				{ "fbConnected", "true" },
				{ "fbFriends", numFriends.ToString() },
				{ "fbConnectedFriends", numConnectedFriends.ToString() }
			}, false, 0L, true);
		} else {
			LogEvent("startSessionSocialData", new Dictionary<string, object>{
				{ "fbConnected", "false" }
			}, false, 0L, true);
		}
	}

	// these stats go with all events to help break them down further
	// returns the orinal object for chaining calls in into logEvent
	public Dictionary<string, object> AppendSegmentationStats(Dictionary<string, object> original)
	{
		// The whole body is skipped, and the dictionary returned unchanged, when UserManager is
		// missing or its load failed. The same dictionary is changed in place and returned, and
		// later assignments overwrite earlier keys.
		if (UserManager.Instance != null && UserManager.Instance.LoadFailed == false) {
			User user = UserManager.Instance.User;

			// experiments are applied to all segmentation events
			List<string> activeExperiments = UserManager.Instance.GetAllExperimentNames();
			foreach (string key in activeExperiments) {
				int variant = UserManager.Instance.GetExperiment(key);
				// Local experiment variants are stored as strings under "Experiment_<name>".
				// Network variants below are stored as ints under "NetworkExperiment_<name>".
				original["Experiment_"+key] = variant.ToString();
			}

            foreach (string key in Talvirio.NetworkConfig.Experiments.ExperimentNames)
            {
                int variant = Talvirio.NetworkConfig.Experiments.GetVariant(key);
                original["NetworkExperiment_" + key] = variant;
            }

			if (user != null) {
				original["totalCredits"] = user.Credits.ToString();
				original["totalCreditsBucket"] = getCreditsBucket(user.Credits);

                int stageID = user.Level.LevelNum;
				if (StageManager.Instance.Stages != null && StageManager.Instance.Stages.Count > 0) {
					// Uses the same stage rule as SessionStart: the active stage ID, or the last
					// stage ID plus one when none is active.
					stageID = StageManager.Instance.GetActiveStage() != null ? StageManager.Instance.GetActiveStage().ID : StageManager.Instance.Stages.Last().ID + 1;
				}

                original["level"] = stageID.ToString();
				original["levelBucket"] = getLevelBucket(user.Level.LevelNum);
				original["payerStatus"] = user.Stats.PayerStatus.ToString();
				original["payerStatusVerified"] = user.Stats.PayerStatusVerified.ToString();
				original["fbStatus"] = user.IsFBUser.ToString();
				original["paymentStrictMode"] = UserManager.Instance.StrictPurchaseGranting();
				original["managedResultMode"] = user.ResultMode.ToString();
				original["GameConfigVersion"] = GameConfig.Instance.ManagedGameConfig.ConfigVersion.ToString();
				original["BundleConfigVersion"] = user.LastBundleConfig == null ? string.Empty : user.LastBundleConfig.ConfigVersion.ToString();
				original["RemoteConfigVersion"] = RemoteConfig.LastLoadedVersion;
				original["CrossVersionChallengeConfigVersion"] = ChallengeManager.CROSS_VERSION_CONFIG_VERSION;
				original["legacyUserId"] = user.LegacyUserId ?? string.Empty;
				original["registeredEmail"] = user.Stats.RegisteredEmail;
                original["completedChallenges"] = user.Stats.ChallengesCompleted;

                double totalSpend = user.Stats.TotalSpend;
                original["totalSpend"] = totalSpend.ToString();
                // This sets the stored flag as a side effect of building segmentation. Nothing
                // here clears it, so once either threshold is met the user stays marked as a high
                // roller.
                if (totalSpend >= 4999f || user.Stats.SumPurchases >= 29995000d)
                {
                    user.Stats.IsHighRoller = true;
                }

                original["highRoller"] = user.Stats.IsHighRoller;

				// Called without tiers here, unlike SessionStart, which passes vipConfig.Tiers.
				int vipTier = user.CalculateVIPTier ();
				original["vipTier"] = vipTier;

                //for mission version
				MissionAppConfig m_c = PlatformConstants.GetConfig<MissionAppConfig>();
				// Energy and upgrade-token counts are added only when a MissionAppConfig exists.
				if(m_c != null) {
					original["totalEnergy"] = user.GetResource("Energy").Count;
					original["totalUpgradeTokens"] = user.GetResource("UpgradeTokens").Count;
				}

				original["MarqueeConnected"] = MarqueeRewardsManager.Instance.IsLinked();

				MarqueeRewardsAccount marqueeAccount = MarqueeRewardsManager.Instance.LinkedAccount;
				// Account details are added only when a linked account exists. "MarqueeConnected"
				// is always written for a loaded user.
				if(marqueeAccount != null) {
					original["MarqueePlayerId"] = marqueeAccount.PlayerId;
					original["MarqueeTierPoints"] = marqueeAccount.PointsBalance;
					original["MarqueeComps"] = marqueeAccount.CompsBalance;
				}
			}

			original["unityVersion"] = Application.unityVersion; 

            // Network stats are merged after the user fields, so a network key with the same name
            // replaces the earlier value.
            foreach(var kv in Talvirio.RocketNetwork.GetNetworkStats()) 
            {
                original[kv.Key] = kv.Value;
            }

			FBUser localUser = FacebookManager.Instance.LocalUser;
			// Facebook fields are written only when non-empty, so missing profile data leaves the
			// key absent rather than blank.
			if (localUser != null) {
				if (!string.IsNullOrEmpty(localUser.Id))
					original["fbID"] = localUser.Id;
				if (!string.IsNullOrEmpty(localUser.Gender))
					original["fbGender"] = localUser.Gender;
				if (!string.IsNullOrEmpty(localUser.AgeRange))
					original["fbAge"] = localUser.AgeRange;
				if (!string.IsNullOrEmpty(localUser.Email))
					original["fbEmail"] = localUser.Email;
			}

			// track any special seeds we might have
			RemoteSeedConfig seedConfig = UserManager.Instance.SeedConfig;
			if (seedConfig != null) {
				original["seedConfigVersion"] = seedConfig.FileVersion;
			}

			original["gameCode"] = PlatformConstants.APP_PREFIX;

			// Append the cached session data
			if(sessionStartStats != null) {
				foreach(string key in sessionStartStats.Keys) {
					original[key] = sessionStartStats[key];
				}
			}

			if(socialStats != null) {
				foreach(string key in socialStats.Keys) {
					original[key] = socialStats[key];
				}
			}
		}
		
		return original;
	}
	
	/// <summary>
	/// Guards SendExperimentStats. Nothing in this class sets it back to false, so the experiments
	/// event goes out once per StatsManager instance.
	/// </summary>
	private bool sentThisSession = false;

	/// <summary>
	/// This stays null until SetSessionStartStats runs, and AppendSegmentationStats skips it while
	/// null.
	/// </summary>
	private Dictionary<string, object> sessionStartStats = null;
	private Dictionary<string, object> socialStats = null;

	public void SetSessionStartStats() {
		User user = UserManager.Instance.User;
		// Falls back to the current time when there is no install date.
		DateTime installDate = user.Stats.InstallDate ?? DateTime.Now;

		// Collect static user stats - these can be appended to all user events
		sessionStartStats = new Dictionary<string, object>();
		sessionStartStats["sessionStartTotalCredits"] = user.Credits.ToString();
		sessionStartStats["sessionStartTotalCreditsBucket"] = getCreditsBucket(user.Credits);
		sessionStartStats["sessionStartLevel"] = user.Level.LevelNum.ToString();
		sessionStartStats["UserID"] = user.UserID;
		sessionStartStats["sessionStartLevelBucket"] = getLevelBucket(user.Level.LevelNum);
		sessionStartStats["installWeek"] = GetWeekOf(Util.ToPST(installDate).Date).ToString("d");
		sessionStartStats["installDate"] = Util.ToPST(installDate).ToString("MM/dd/yyyy");
		sessionStartStats["sessionStartPayerStatus"] = user.Stats.PayerStatus.ToString();
		sessionStartStats["playerTenure"] = Math.Floor((DateTime.UtcNow - installDate).TotalDays).ToString();
		sessionStartStats["platform"] = "Android";
     }

	public void SetSocialStats(Dictionary<string, object> data) {
		// Stores the caller's dictionary by reference. Later changes the caller makes show up in
		// every event's segmentation.
		socialStats = data;
	}

	/// <summary>
	/// Builds a fresh snapshot on each call and does not touch the cached session stats.
	/// </summary>
	public Dictionary<string, object> BuildPlayerStateStats() {
		User user = UserManager.Instance.User;
		DateTime installDate = user.Stats.InstallDate ?? DateTime.Now;

		Dictionary<string, object> data = new Dictionary<string, object>();
		data["level"] = user.Level.LevelNum.ToString();
		data["levelBucket"] = getLevelBucket(user.Level.LevelNum);
		data["installWeek"] = GetWeekOf(Util.ToPST(installDate).Date).ToString("d");
		data["payerStatus"] = user.Stats.PayerStatus.ToString();
		data["payerStatusVerified"] = user.Stats.PayerStatusVerified.ToString();
		data["playerTenure"] = Math.Floor((DateTime.UtcNow - installDate).TotalDays).ToString();
		data["totalCredits"] = user.Credits.ToString();
		data["totalCreditsBucket"] = getCreditsBucket(user.Credits);

		return data;
	}

	public void SendExperimentStats() {
		// The flag is set before logging, so a repeat call made during LogEvent would not send a
		// second event.
		if(!sentThisSession) {
			sentThisSession = true;

			Dictionary<string, object> variants = new Dictionary<string, object>();
			
			List<string> activeExperiments = UserManager.Instance.GetAllExperimentNames();
			foreach (string key in activeExperiments) {
				int variant = UserManager.Instance.GetExperiment(key);
				variants[key] = variant;
			}

            foreach (string key in Talvirio.NetworkConfig.Experiments.ExperimentNames)
            {
                int variant = Talvirio.NetworkConfig.Experiments.GetVariant(key);
                variants["Network_" + key] = variant;
            }

			// The event name carries STATS_GAME_VERSION as a suffix. Local experiments use bare
			// names as keys and network experiments use "Network_<name>".
			LogEvent("Experiments_" + PlatformConstants.STATS_GAME_VERSION, variants, false, 0, true); 
		}
	} 

	public void TrackPurchase(double amount, double price, string source, string detail) {
		User user = UserManager.Instance.User;
		// price is in cents. The first-purchase fields are written only on the first purchase
		// seen, while PayerStatus is still false.
		if(!user.Stats.PayerStatus) {
			// mark first purchase
			user.Stats.PayerStatus = true;
			user.Stats.FirstPurchasePrice = price; // in cents
			user.Stats.FirstPurchaseLevel = user.Level.LevelNum;
			if (user.Stats.InstallDate != null) {
				user.Stats.FirstPurchaseTenure = (int)Math.Floor((DateTime.UtcNow - user.Stats.InstallDate.Value).TotalDays);
			}
		}
		
		user.Stats.TotalTransactions++;
		// Converts cents to dollars; for example, a price of 499 adds 4.99 to TotalSpend.
		// SumPurchases below accumulates the purchased amount instead.
		user.Stats.TotalSpend += price / 100.0f; // convert from cents to dollars here please!
		
		Talvirio.RocketNetwork.TotalSpend = (float)user.Stats.TotalSpend;
		user.Stats.SumPurchases += amount;
		SweepstakesEvent swpe = SweepstakesMananger.Instance.GetActiveSweepstakesOrNull();
		int swe_entries = 0;
		string swep_key = string.Empty;
		// With an active sweepstakes, the price is logged there and the entries it earns go into
		// the event. Otherwise they are sent as an empty key and 0.
		if (swpe != null) {
			SweepstakesMananger.Instance.LogPurchase(price);
			swe_entries = SweepstakesMananger.Instance.GetSweepstakesEntriesForPrice(price);
			swep_key = swpe.Key;
		}
		
		// timeSinceLastTransaction is computed before LastPurchase is updated at the end, and is
		// the string "null" on a first purchase. creditsBeforePurchase buckets the current credits
		// minus the purchased amount.
		Dictionary<string, object> data = new Dictionary<string, object> {
			{ "level", user.Level.LevelNum.ToString() },
			{ "transactionNumber", user.Stats.TotalTransactions.ToString() },
			{ "timeSinceLastTransaction", !user.Stats.LastPurchase.HasValue ? "null" : (DateTime.UtcNow - user.Stats.LastPurchase.Value).TotalDays.ToString() },
			{ "purchaseAmount", amount.ToString() },
			{ "purchasePrice", price.ToString() },
			{ "creditsBeforePurchase", getCreditsBucket(user.Credits - amount) },
			{ "userID", user.UserID },
			{ "source", source },
			{ "detail", detail},
			{ "sweepstakesName", swep_key },
			{ "sweepstakesEntries", swe_entries }
		};

		// Both first-purchase fields are sent only when level and tenure are both known. Tenure is
		// missing if there was no install date at the first purchase.
		if (user.Stats.FirstPurchaseLevel != null) {
			if (user.Stats.FirstPurchaseTenure != null) {
				data["firstTxnLevel"] = user.Stats.FirstPurchaseLevel.ToString();
				data["firstTxnTenure"] = user.Stats.FirstPurchaseTenure.ToString();
			}
		}
		AddMissionPurchaseDetails(data);

		// sum is the price in dollars, for example 499 / 100 = 4.99.
		LogEvent("purchase", data, false, 0, false, price / 100);
        user.Stats.LastPurchase = DateTime.UtcNow;

		// A negative grace balance is raised to 0 before the configured grace days are added. For
		// example, -2 with a config value of 3 ends at 3 rather than 1.
		if(UserManager.Instance.User.GetResource("ManagedGraceDays").Count <= 0) {
			UserManager.Instance.User.GetResource("ManagedGraceDays").Count = 0;
		}

		UserManager.Instance.User.GetResource("ManagedGraceDays").Count += Engine.GameConfig.Instance.ManagedGameConfig.ManagedGraceDays;
    }
	
	public void TrackPurchaseVerification(string id, double amount, double price, double vipPoints, PurchaseVerificationResult result, PurchaseAttempt attempt) {
		User user = UserManager.Instance.User;
		// Only a Real result marks the user as a verified payer, and once set, the flag is never
		// cleared here.
		if(!user.Stats.PayerStatusVerified && result == PurchaseVerificationResult.Real) {
			// mark verified purchase
			user.Stats.PayerStatusVerified = true;
		}
		
		string evt;
		long lvalue = 0;
		switch(result)
		{
		case PurchaseVerificationResult.Real:
			evt = "purchase_verified";
			// Only Real sets lvalue, as the price in whole cents truncated by the cast. Fake and
			// unknown results keep 0, which later skips the revenue forwarding.
			lvalue = (long)price;
			// need to track verified purchases for events
			user.Stats.PayerVerifiedCount++;
			break;
		case PurchaseVerificationResult.Fake:
			evt = "purchase_invalid";
			break;
		default:
			evt = "purchase_unsure";
			break;
		}

		VIPConfig vipConfig = PlatformConstants.GetConfig<VIPConfig>();
		int vipTier = user.CalculateVIPTier();

		Dictionary<string, object> data = new Dictionary<string, object> {
			{ "level", user.Level.LevelNum.ToString() },
			{ "machine", string.IsNullOrEmpty(UserManager.Instance.LastMachineSpunInSession) ? "before_spin" : UserManager.Instance.LastMachineSpunInSession },
			{ "transactionNumber", user.Stats.TotalTransactions.ToString() },
			{ "purchaseAmount", amount.ToString() },
			{ "purchasePrice", price.ToString() },
			{ "creditsBeforePurchase", getCreditsBucket(user.Credits - amount) },
			{ "userID", user.UserID },
			{ "source", attempt.Source},
			{ "detail", attempt.Detail},
			{ "isFeatured", string.IsNullOrEmpty(UserManager.Instance.LastMachineSpunInSession) ? false : UserManager.Instance.User.GetResource("isFeatured").Count == 1 }
		};
		if (user.Stats.FirstPurchaseLevel != null) {
			if (user.Stats.FirstPurchaseTenure != null) {
				data["firstTxnLevel"] = user.Stats.FirstPurchaseLevel.ToString();
				data["firstTxnTenure"] = user.Stats.FirstPurchaseTenure.ToString();
			}
		}

		// The raw tier goes into the event. The clamped copy is used only to look up the tier
		// config; for example, -1 becomes 0, and 7 with five tiers becomes 4.
		data["vipTier"] = vipTier;
		if(vipTier < 0) { 
			vipTier = 0;
		} else if(vipConfig != null && vipTier >= vipConfig.Tiers.Length) {
			vipTier = vipConfig.Tiers.Length - 1;
		}
		VIPTier config = vipConfig == null ? null : vipConfig.Tiers[vipTier];
		if(config != null) {
			data["vip_boost"] = config.CreditBonusPercent;
		} else {
			data["vip_boost"] = null;
		}
		data["vip_points"] = vipPoints;

		// The sale keys are always present, set to null when there is no SaleManager or no active
		// sale.
		if(SaleManager.Instance != null) {
			Sale sale = SaleManager.Instance.ActiveSale;
			if(sale != null) {
				data["sale_time_remaining"] = SaleManager.Instance.CalculateTimeRemaining(sale);
				data["sale_duration"] = sale.Duration;
			} else {
				data["sale_time_remaining"] = null;
				data["sale_duration"] = null;
			}
		} else {
			data["sale_time_remaining"] = null;
			data["sale_duration"] = null;
		}

		AddMissionPurchaseDetails(data);
		// The event uses the verification name chosen above, with the price in dollars as sum.
		LogEvent(evt, data, false, lvalue, true, price / 100.0f);

		// Revenue is forwarded only for Real results with a positive price. lvalue / 100d turns
		// cents into dollars; for example, 499 becomes 4.99 USD.
		if (lvalue > 0) {
			// ADJUST TRACKING!
			AdjustEvent purchaseEvent = new AdjustEvent(PlatformConstants.GetConfig<AdjustConfig>().PurchaseToken);
			purchaseEvent.setRevenue(lvalue / 100d, "USD");
			Adjust.trackEvent(purchaseEvent);
			
			AdjustEvent firstPurchase = new AdjustEvent(PlatformConstants.GetConfig<AdjustConfig>().FirstPurchaseToken);
			Adjust.trackEvent(firstPurchase);

			// amplitude
			RocketAmplitude.Instance.logRevenue(id, 1, lvalue / 100d);

			// Facebook price
			FB.LogPurchase((float)(lvalue / 100d));

			// Singular tracking
			SingularConfig Scon = PlatformConstants.GetConfig<SingularConfig>();
			// Singular revenue is reported only when a SingularConfig exists.
			if(Scon != null)
            {
				Singular.Instance.TrackRevenue(id, 1, lvalue / 100d);
			}
		}
	}

	protected void AddMissionPurchaseDetails(Dictionary<string, object> data) {
		MissionAppConfig missionConfig = PlatformConstants.GetConfig<MissionAppConfig>();
		// Mission fields are added only when missions are configured and one is active. Symbol
		// fields are added only for CollectSymbolsMission.
		if(missionConfig != null && MissionManager.Instance.ActiveMission != null) {
			Mission activeMission = MissionManager.Instance.ActiveMission;
			data["mission_type"] = activeMission.Type;
			data["mission_key"] = activeMission.Key;

			MissionData missionData = MissionManager.Instance.GetMissionData(UserManager.Instance.User, activeMission);
			data["current_value"] = missionData.Progress;
			data["goal_value"] = missionData.Goal;

			if(activeMission is CollectSymbolsMission) {
				CollectSymbolsMission symbolMission = activeMission as CollectSymbolsMission;
				data["symbol"] = symbolMission.Symbol;
				data["is_payline_only"] = symbolMission.OnlyOnWin;
			}
		}
	}
	
    public string getLevelBucket(int level)
    {
        // Levels up to 3, including zero and negatives, give "1-3", and 4 to 9 give "4-9". Higher
        // levels use tens; for example, 27 gives "20-29" and 10 gives "10-19".
        if (level <= 3) return "1-3";
        if (level <= 9) return "4-9";
        int bucket = level / 10;
        int start = bucket * 10;
        int end = start + 9;
        return start + "-" + end;
    }
    
    public string getCreditsBucket(double credits)
    {
        // Upper bounds are inclusive. For example, 1000 gives "251-1000" and 1000.5 gives
        // "1001-5000", while negative values fall into "0-250".
        if (credits <= 250) return "0-250";
        if (credits <= 1000) return "251-1000";
        if (credits <= 5000) return "1001-5000";
        if (credits <= 10000) return "5001-10000";
        if (credits <= 50000) return "10001-50000";
        if (credits <= 300000) return "50001-300000";
        if (credits <= 1000000) return "300001-1000000";
        if (credits <= 5000000) return "1000001-5000000";
        return "5000000+";
    }
    
    public string getCreditsBucketForBets(double credits)
    {
        // Uses the same bands as getCreditsBucket but splits the 10001 to 300000 range more
        // finely. For example, 30000 gives "25001-50000" here and "10001-50000" there.
        if (credits <= 250) return "0-250";
        if (credits <= 1000) return "251-1000";
        if (credits <= 5000) return "1001-5000";
        if (credits <= 10000) return "5001-10000";
        if (credits <= 25000) return "10001-25000";
        if (credits <= 50000) return "25001-50000";
        if (credits <= 100000) return "50001-100000";
        if (credits <= 300000) return "100001-300000";
        if (credits <= 1000000) return "300001-1000000";
        if (credits <= 5000000) return "1000001-5000000";
        return "5000000+";
    }

	public void Updated(){
	}
	
	private void NewInstall() {
		User user = UserManager.Instance.User;
		// Creates Stats when missing, so the InstallDate write and all later Stats reads in
		// SessionStart succeed.
		if (user.Stats == null)
			user.Stats = new Stats();
        user.Stats.InstallDate = DateTime.UtcNow;
		LogEvent("install", new Dictionary<string, object>{
			{ "installWeek", GetWeekOf(Util.ToPST(user.Stats.InstallDate).Value.Date).ToString("d") },
			{ "installDay", Util.ToPST(user.Stats.InstallDate).Value.Date.ToString("d") }
		}, false, 0, true);
		// Enables FTUE milestone tracking for the rest of this instance's life.
		TrackFTUE = true;

		Instance.LogEvent("levelUp", new Dictionary<string, object> { { "level", user.Level.LevelNum.ToString() } }, true, 0, true);
	}

    DateTime GetWeekOf(DateTime date) {
        DateTime start = date;
        // Steps back one day at a time until it reaches Monday, at most six steps. Thursday
        // returns the Monday three days earlier, and a Monday returns itself with its time of day
        // kept.
        while (start.DayOfWeek != DayOfWeek.Monday) {
            start = start - TimeSpan.FromDays(1);
        }
        return start;
    }

	public void SessionEnd()
	{
		// SessionStart compares this timestamp with SESSION_TIMEOUT. The user is saved so the
		// timestamp survives the app closing.
		UserManager.Instance.User.Stats.LastPossibleSessionEnd = DateTime.UtcNow;
        Debug.Log("Session ended at: " + UserManager.Instance.User.Stats.LastPossibleSessionEnd);
		UserManager.Instance.Save(true);
		// Economy totals are not flushed here. The next SessionStart that detects a new session
		// sends them.
		RocketAmplitude.Instance.endSession();
	}
	
	public void SendSessionEndData() {
		User user = UserManager.Instance.User;

		// Spins
		if (user.Stats.BetCount > 0) {
			Dictionary<string, object> spinParams = new Dictionary<string, object>{
				{ "avgBetAmount", (user.Stats.SumBets / user.Stats.BetCount).ToString() },
				{ "playerLevel", user.Level.LevelNum.ToString() },
				{ "isFeatured", (UserManager.Instance.User.GetResource("isFeatured").Count == 1) }
			};
			MissionAppConfig missionConfig = PlatformConstants.GetConfig<MissionAppConfig>();
			if(missionConfig != null && MissionManager.Instance.ActiveMission != null) {
				Mission activeMission = MissionManager.Instance.ActiveMission;
				spinParams["is_mission"] = true;
				spinParams["mission_key"] = activeMission.Key;
			}
			LogEvent("spins", spinParams, false, 0, true, user.Stats.BetCount);
        }
		user.Stats.SpinCount = 0;
		user.Stats.SumBets = user.Stats.BetCount = 0;

		// credit inflow
		foreach(string key in user.Stats.CreditInflow.Keys) {
			// Sources that match a bundle get machineLevel, or -1 when the bundle is not in the
			// lobby layout, plus the stored featured flag. Other sources are sent with isFeatured
			// false only.
			BundleDescription bundle = ConfigManager.Instance.Bundles.Find(b => b.Name == key);
			if(bundle != null) {
				bool isFeaturedMachine = false;
				if(user.Stats.CreditInflowStatParams.ContainsKey(key)) {
					isFeaturedMachine = user.Stats.CreditInflowStatParams[key].IsFeaturedMachine;
				}
				int machineLevel = -1;
				LobbyItem item = ConfigManager.Instance.LobbyLayout.Find(m => m.Name == bundle.Name);
				if(item != null) {
					machineLevel = item.Level;
				}
				LogEvent("economyCreditInflow", new Dictionary<string, object> {
					{ "source", key },
					{ "machineLevel", machineLevel },
					{ "isFeatured", isFeaturedMachine }
				}, false, 0L, true, user.Stats.CreditInflow[key]);
			} else {
				LogEvent("economyCreditInflow", new Dictionary<string, object> {
					{ "source", key },
					{ "isFeatured", false }
				}, false, 0L, true, user.Stats.CreditInflow[key]);
			}
		}

		foreach(string key in user.Stats.CreditOutflow.Keys) {
			BundleDescription bundle = ConfigManager.Instance.Bundles.Find(b => b.Name == key);
			if(bundle != null) {
				// The per-machine session spin count is the divisor for avgwinmultiplier and is
				// reset to 0 after the event.
				double spinCountSession = user.GetResource(key + "_SpinCountSession").Count;
				
				bool isFeaturedMachine = false;
				if(user.Stats.CreditOutflowStatParams.ContainsKey(key)) {
					isFeaturedMachine = user.Stats.CreditOutflowStatParams[key].IsFeaturedMachine;
				}
				int machineLevel = -1;
				LobbyItem item = ConfigManager.Instance.LobbyLayout.Find(m => m.Name == bundle.Name);
				if(item != null) {
					machineLevel = item.Level;
				}

				LogEvent("economyCreditOutflow", new Dictionary<string, object> {
					{ "source", key },
					{ "machineLevel", machineLevel },
					{ "spins", spinCountSession},
					{ "isFeatured", isFeaturedMachine },
					{ "avgwinmultiplier", user.Stats.SumWinMultipliers.ContainsKey(key) ? user.Stats.SumWinMultipliers[key]/ spinCountSession : 0 }
				}, false, 0L, true, user.Stats.CreditOutflow[key]);

				user.SetResource(key + "_SpinCountSession", 0);
			} else {
				LogEvent("economyCreditOutflow", new Dictionary<string, object> {
					{ "source", key },
					{ "isFeatured", false }
				}, false, 0L, true, user.Stats.CreditOutflow[key]);
			}
		}

		foreach(KeyValuePair< string, Dictionary<string, double> > inflow in user.Stats.GenericInflow) {
			// The event name is built from the resource key; for example, key "X" gives
			// "economyXInflow", with one event per source.
			string sourceName = "economy"+inflow.Key+HEARTBEAT_INFLOW;
			foreach(KeyValuePair<string, double> source in inflow.Value) {
				LogEvent(sourceName, new Dictionary<string, object> {
					{ "source", source.Key }
				}, false, 0L, true, source.Value);
            }
		}

		foreach(KeyValuePair< string, Dictionary<string, double> > outflow in user.Stats.GenericOutflow) {
			string sourceName = "economy"+outflow.Key+HEARTBEAT_OUTFLOW;
			foreach(KeyValuePair<string, double> source in outflow.Value) {
				LogEvent(sourceName, new Dictionary<string, object> {
					{ "source", source.Key }
				}, false, 0L, true, source.Value);
            }
        }
		
		foreach(string key in user.Stats.VIPPointInflow.Keys) {
			LogEvent("economyVIPPointInflow", new Dictionary<string, object> {
				{ "source", key }
			}, false, 0L, true, user.Stats.VIPPointInflow[key]);
		}

		// clear session data and start fresh
		user.Stats.SessionDataFlushed = true;
		user.Stats.CreditInflow.Clear();
		user.Stats.CreditOutflow.Clear();
		user.Stats.CreditInflowStatParams.Clear();
		user.Stats.CreditOutflowStatParams.Clear();
		user.Stats.SumWinMultipliers.Clear();
		user.Stats.VIPPointInflow.Clear();
		user.Stats.GenericInflow.Clear();
		user.Stats.GenericOutflow.Clear();
		
		UserManager.Instance.Save(true);
	}
	
	#region Heartbeat stats
    
    private static Dictionary<string, int> bjl;
	
	public const string HEARTBEAT_INFLOW = "Inflow";
	public const string HEARTBEAT_INFLOW_RESOURCES = "Inflow_Resources";
	public const string HEARTBEAT_OUTFLOW = "Outflow";
	public const string HEARTBEAT_SPINS = "Spins";
	public const string HEARTBEAT_BONUS = "Bonus";
	public const string HEARTBEAT_FREESPINS = "Freespins";
	public const string HEARTBEAT_BIGWIN = "BigWin";
	public const string HEARTBEAT_MEGAWIN = "MegaWin";
	public const string HEARTBEAT_EPICWIN = "EpicWin";
	public const string HEARTBEAT_FIVEOFAKIND = "5OfAKind";
	public const string HEARTBEAT_PLAYERVIEW = "PlayerView";
	
	Dictionary<string, double> gameplayHeartbeatStats = new Dictionary<string, double>();
	public void AppendHeartbeatStatsData(string statName, string sourceName, double count) {
		string processedSourceName = "";
		string possibleResourceName = "";
		 
		// A name that starts with "Inflow_Resources" (16 characters) is split there, so
		// "Inflow_ResourcesX" becomes stat "Inflow_Resources" with resource "X". The prefix is
		// expected at the very start.
		if (statName.Contains(HEARTBEAT_INFLOW_RESOURCES)) {
			possibleResourceName = statName.Substring (16);
			statName = statName.Substring (0, 16);
		}

		// Flow stats also update the stored economy totals through UserManager or Stats. Flow,
		// spin, bonus and free-spin stats are keyed "stat_source", while the win kinds are keyed
		// by stat name alone.
		switch (statName) {
		case HEARTBEAT_INFLOW:
			UserManager.Instance.TrackInflow (sourceName, count);
			processedSourceName = statName + "_" + sourceName;
			break;
		case HEARTBEAT_INFLOW_RESOURCES:
				UserManager.Instance.User.Stats.TrackGenericInflow (possibleResourceName, sourceName, count);
				processedSourceName = statName + "_" + sourceName;
			break;
		case HEARTBEAT_OUTFLOW:
			UserManager.Instance.TrackOutflow (sourceName, count);
			processedSourceName = statName + "_" + sourceName;
			break;
		case HEARTBEAT_SPINS:
			processedSourceName = statName + "_" + sourceName;
			break;
		case HEARTBEAT_BONUS:
			processedSourceName = statName + "_" + sourceName;
			break;
		case HEARTBEAT_FREESPINS:
			processedSourceName = statName + "_" + sourceName;
			break;
		case HEARTBEAT_BIGWIN:
			processedSourceName = statName;
			break;
		case HEARTBEAT_MEGAWIN:
			processedSourceName = statName;
			break;
		case HEARTBEAT_EPICWIN:
			processedSourceName = statName;
			break;
		case HEARTBEAT_FIVEOFAKIND:
			processedSourceName = statName;
			break;
		}

		// Counts accumulate per key. For example, Inflow from "DailyBonus" of 500 and then 200
		// leaves "Inflow_DailyBonus" at 700.
		if (!gameplayHeartbeatStats.ContainsKey(processedSourceName)) {	
			gameplayHeartbeatStats[processedSourceName] = count;
		} else {
			gameplayHeartbeatStats[processedSourceName] += count;
		}
	}
	
	public Dictionary<string, double> GetGameplayHeartbeatStatsData() {
		// Returns the live dictionary, not a copy, so the caller sees later appends and is emptied
		// by ClearGameplayHeartbeatStatsData.
		return gameplayHeartbeatStats;
	}
	
	public void ClearGameplayHeartbeatStatsData() {
		gameplayHeartbeatStats.Clear();
	}
	
	Dictionary<string, string> spinHeartbeatStats = new Dictionary<string, string>();

	public void AppendSpinStatsData(double spinNumber, double machineSpinNumber, double winMultiplier, string type, string machine, string seed, double timestamp, double bet) {
		string sequence = MiniJSON.Json.Serialize(new Dictionary<string, object>{
			["SpinNumber"] = spinNumber,
			["MachineSpinNumber"] = machineSpinNumber,
			["WinMultiplier"] = winMultiplier,
			["Type"] = type,
			["Machine"] = machine,
			["Seed"] = seed,
			["Timestamp"] = timestamp,
			["Bet"] = bet,
			["TurboMode"] = UserManager.Instance.User.TurboSpin,
		});
		// The key is the entry count before insertion, so spins are stored as "0", "1", "2" and so
		// on in order, starting from "0" again after a clear.
		string seedKey = spinHeartbeatStats.Count.ToString();
		spinHeartbeatStats[seedKey] = sequence;
	}
	
	public Dictionary<string, string> GetSpinHeartbeatStatsData() {
		return spinHeartbeatStats;
	}
	
	public void ClearSpinHeartbeatStatsData() {
		spinHeartbeatStats.Clear();
	}

	Dictionary<string, string> generalHeartbeatStats = new Dictionary<string, string>();
	public void AppendGeneralHeartbeatStatsData(string statName, string sourceName) {
		// Keeps only the last source for each stat name.
		generalHeartbeatStats[statName] = sourceName;
	}

	public Dictionary<string, string> GetGeneralHeartbeatStatsData() {
		return generalHeartbeatStats;
	}

	public void ClearGeneralHeartbeatStatsData() {
		generalHeartbeatStats.Clear();
	}

	#endregion

	#region Seed Tracking

	/// <summary>
	/// Names are lower-case because LogSeedStats lower-cases the event name before lookup.
	/// "startSessionPlayerInfo" therefore matches "startsessionplayerinfo".
	/// </summary>
	static HashSet<string> EventNamesForSeedTracking = new HashSet<string> {
		"buypageclickpackage",
		"buypagepurchasesuccess",
		"buypageview",
		"economycreditinflow",
		"economycreditoutflow",
		"levelup",
		"outofcredits",
		"purchase",
		"purchase_invalid",
		"purchase_unsure",
		"purchase_verified",
		"ratemachinedialogcancel",
		"ratemachinedialogcompleted",
		"ratemachinedialogview",
		"selectmachine",
		"session_start",
		"session_end",
		"startsessionplayerinfo",
		"tournament"
	};

	/// <summary>
	/// For these events, seeds for every configured machine are attached, not just the last one
	/// played.
	/// </summary>
	static HashSet<string> EventNamesNeedingAllMachineSeeds = new HashSet<string> {
		"session_start",
		"session_end",
		"startsessionplayerinfo"
	};

	void LogSeedStats(string eventName, Dictionary<string, object> data) {

		// Runs through LogEventHook, so the seed keys it writes into data become part of the event
		// LogEvent sends.
		eventName = eventName.ToLower ();

		if (!EventNamesForSeedTracking.Contains (eventName)) {
			return;
		}

		bool shouldAddAllMachinesSeeds = EventNamesNeedingAllMachineSeeds.Contains (eventName);
		User user = UserManager.Instance.User;

		if (shouldAddAllMachinesSeeds) {
			List<BundleDescription> machines = ConfigManager.Instance.Bundles;
			if (machines == null) {
				return;
			}

			foreach (BundleDescription machine in machines) {
				if (machine == null || string.IsNullOrEmpty (machine.Name)) {
					continue;
				}
				string ftueSeedKey = "FTUESeed_" + machine.Name;
				string decaySeedKey = "Seed_" + machine.Name;

				if (user.Resources.ContainsKey (ftueSeedKey)) {
					data [ftueSeedKey] = user.GetResource(ftueSeedKey).Count;
				}
				if (user.Resources.ContainsKey (decaySeedKey)) {
					data [decaySeedKey] = user.GetResource(decaySeedKey).Count;
				}
			}
		} else {
			string machineName = UserManager.Instance.LastMachineSpunInSession;
			// For "selectmachine", the event's own "machine" parameter replaces the last machine
			// spun, and that value must be a string for the cast to succeed.
			if(eventName == "selectmachine" && data.ContainsKey("machine")) {
				machineName = (string)data["machine"];
			}
			if (string.IsNullOrEmpty (machineName)) {
				return;
			}

			string ftueSeedKey = "FTUESeed_" + machineName;
			string decaySeedKey = "Seed_" + machineName;

			// Seed values are added only when the user already has the matching
			// "FTUESeed_<machine>" or "Seed_<machine>" resource.
			if (user.Resources.ContainsKey (ftueSeedKey)) {
				data [ftueSeedKey] = user.GetResource (ftueSeedKey).Count;
			}

			if (user.Resources.ContainsKey (decaySeedKey)) {
				data [decaySeedKey] = user.GetResource (decaySeedKey).Count;
			}
		}
	}
	#endregion
	
	
	public void ForceUpload()
	{
	}

}
