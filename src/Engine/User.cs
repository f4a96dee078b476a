/*
 * Holds one player's saved profile: named resources such as credits and experience, flags,
 * strings, dates, settings, promotions, progressive jackpot values and tournaments. The profile is
 * serialized with Json.NET. Most counters live in Resources and are created at 0 the first time
 * GetResource reads them. Credits go through the Credits property so that OnCreditsChanged fires.
 * Level is derived from experience through GameConfig and cached until UpdateLevel runs again.
 * Tournaments and jackpots move with clock time: UpdateTournaments and InitJackpotCounters advance
 * them, and RecordSpin adds spins. EnsureSetup and PrepForSave replace any collection that a
 * loaded save left null.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Talvirio.Api.Parameters;

namespace Engine
{
    public class User
    {
        public const string CreditsResource = "Credits";
        public const string ExpResource = "Exp";
        /// <summary>
        /// The daily bonus wait before a DailyBonusTimeMultiplier resource scales it.
        /// </summary>
        public const double DailyBonusBaseMinutes = 60;

        /// <summary>
        /// ResultMode picks one of these from the user's resources, and WinPoints takes precedence
        /// over Grace.
        /// </summary>
        public enum ManagedResultMode
        {
            Normal,
            Grace,
            WinPoints
        }

        // A progressive jackpot that another player won while this user was away: it went back to its start value.
        public class ResetEntry
        {
            public string MachineName { get; set; }
            public string JackpotName { get; set; }
            public double JackpotValue { get; set; }
        }

        /// <summary>
        /// Auto writes type names where the declared type is a base type, so Incentive and Buff
        /// subclasses come back as themselves. Replace fills each collection from the JSON instead
        /// of adding into the one the initializer created.
        /// </summary>
        private static readonly JsonSerializerSettings CopySettings = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto, ObjectCreationHandling = ObjectCreationHandling.Replace };

        /// <summary>
        /// Raised with (old, new) by the Credits setter, and only when the value actually changes.
        /// </summary>
        public event Action<double, double> OnCreditsChanged;

        /// <summary>
        /// Cache behind Level. It stays null until the first read or UpdateLevel, and as a private
        /// field it is not serialized.
        /// </summary>
        private Level level;

        public string UserID { get; set; }
        public string LegacyUserId { get; set; }
        public string CurrentVersion { get; set; }
        /// <summary>
        /// Keyed by resource name; GetResource adds any missing name with Count 0.
        /// </summary>
        public Dictionary<string, Resource> Resources { get; set; } = new Dictionary<string, Resource>();
        public HashSet<string> Flags { get; set; } = new HashSet<string>();
        public Dictionary<string, string> Strings { get; set; } = new Dictionary<string, string>();
        public Dictionary<string, DateTime> Dates { get; set; } = new Dictionary<string, DateTime>();
        public Stats Stats { get; set; } = new Stats();
        /// <summary>
        /// The highest level whose credit grant has been handled. It starts at 1, so CheckLevelUp
        /// never pays for level 1.
        /// </summary>
        public int HighestGrantedLevel { get; set; } = 1;
        public double BetAmount { get; set; }
        /// <summary>
        /// SetupNewUser resets this to 1.
        /// </summary>
        public double BetMultiplier { get; set; } = 1;
        public BundleConfig LastBundleConfig { get; set; }
        public DateTime LastCollection { get; set; }
        public bool IsFBUser { get; set; }
        public bool MuteAll { get; set; }
        public bool MuteMusic { get; set; }
        public bool MuteSound { get; set; }
        public bool QuickAutoSpin { get; set; }
        public bool TurboSpin { get; set; }
        public bool TournamentsDisabled { get; set; }
        public bool AutoDownloadDisabled { get; set; }
        public int CurrentLobby { get; set; }
        public double LastLobbyPosition { get; set; }
        public bool LobbyPositionSaved { get; set; }
        public List<string> FeaturedMachines { get; set; } = new List<string>();
        public List<string> MachinesPendingUnlock { get; set; } = new List<string>();
        public List<string> RandomizedPersistedLobbyOrdering { get; set; }
        public Dictionary<string, DateTime> SaleTimestamps { get; set; } = new Dictionary<string, DateTime>();
        public List<string> ScheduledPromotionalEvents { get; set; } = new List<string>();
        public List<string> ActivePromotionalEvents { get; set; } = new List<string>();
        public List<string> SeenPromotionalEvents { get; set; } = new List<string>();
        /// <summary>
        /// Per-item type names let Incentive subclasses survive a save and load.
        /// </summary>
        [JsonProperty(ItemTypeNameHandling = TypeNameHandling.Auto)]
        public List<Incentive> PendingIncentives { get; set; } = new List<Incentive>();
        public List<LinkIncentive> PendingLinkIncentives { get; set; } = new List<LinkIncentive>();
        public HashSet<string> CollectedIncentives { get; set; } = new HashSet<string>();
        public Dictionary<string, DateTime> PendingGiftSends { get; set; } = new Dictionary<string, DateTime>();
        public Dictionary<string, FBFriend> FBFriends { get; set; } = new Dictionary<string, FBFriend>();
        public Dictionary<string, ChallengeData> Challenges { get; set; } = new Dictionary<string, ChallengeData>();
        public Dictionary<string, MissionData> Missions { get; set; } = new Dictionary<string, MissionData>();
        public Dictionary<int, StageData> Stages { get; set; } = new Dictionary<int, StageData>();
        public double MoneyInThePiggyBank { get; set; }
        /// <summary>
        /// Counts calls to CollectMoneyInThePiggyBank for each bank name.
        /// </summary>
        public Dictionary<string, int> PiggyBanksPurchased { get; set; } = new Dictionary<string, int>();
        public Dictionary<string, LeftOverPurchase> PotentiallyUnconsumedSkus { get; set; } = new Dictionary<string, LeftOverPurchase>();
        public TournamentCollection TournamentCollection { get; set; } = new TournamentCollection();
        // The progressive jackpots by machine and tier ("<machine>:<tier>"), and when they last grew.
        public Dictionary<string, double> Jackpots { get; set; } = new Dictionary<string, double>();
        /// <summary>
        /// UTC time of the last InitJackpotCounters run. The default value means it never ran, so
        /// the first run adds no growth.
        /// </summary>
        public DateTime JackpotsUpdated { get; set; }
        public BuffManager BuffManager { get; set; } = new BuffManager();

        [JsonIgnore]
        public double Credits
        {
            get { return GetResource(CreditsResource).Count; }
            // This setter is the path that notifies OnCreditsChanged; SetResource and
            // UpdateResource route credits through it.
            set
            {
                Resource credits = GetResource(CreditsResource);
                double old = credits.Count;
                credits.Count = value;
                if (old != value && OnCreditsChanged != null)
                {
                    OnCreditsChanged(old, value);
                }
            }
        }

        [JsonIgnore]
        public double Exp
        {
            get { return GetResource(ExpResource).Count; }
            // Writes straight to the resource; Level keeps its old value until UpdateLevel or
            // CheckLevelUp runs.
            set { GetResource(ExpResource).Count = value; }
        }

        [JsonIgnore]
        public Level Level
        {
            // Computed on the first read; after Exp changes it stays stale until UpdateLevel runs.
            get
            {
                if (level == null)
                {
                    UpdateLevel();
                }
                return level;
            }
        }

        [JsonIgnore]
        public double DailyBonusMinuteDuration
        {
            // Example: a DailyBonusTimeMultiplier resource of 0.5 gives 30 minutes, and without
            // that resource the multiplier is 1, giving 60.
            get { return DailyBonusBaseMinutes * Multiplier("DailyBonusTimeMultiplier"); }
        }

        // The part of the daily bonus that the credit multiplier of an event adds.
        [JsonIgnore]
        public double DailyBonusCreditBuff
        {
            // Example: DailyBonus 1000 with a multiplier of 1.5 gives Round(1000 × 0.5) = 500;
            // without the multiplier resource the buff is 0.
            get { return Math.Round(Level.DailyBonus * (Multiplier("DailyBonusCreditMultiplier") - 1)); }
        }

        [JsonIgnore]
        public ManagedResultMode ResultMode
        {
            get
            {
                // A WinPoints balance above zero takes precedence over ManagedGraceDays. Reading
                // either one creates it at 0 if it is missing.
                if (GetResource("WinPoints").Count > 0)
                {
                    return ManagedResultMode.WinPoints;
                }
                return GetResource("ManagedGraceDays").Count > 0 ? ManagedResultMode.Grace : ManagedResultMode.Normal;
            }
        }

        /// <summary>
        /// Never returns null. A missing name is added to Resources with Count 0, so even a read
        /// changes the dictionary.
        /// </summary>
        public Resource GetResource(string name)
        {
            Resource resource;
            if (!Resources.TryGetValue(name, out resource))
            {
                resource = new Resource { Name = name, Count = 0 };
                Resources[name] = resource;
            }
            return resource;
        }

        public void SetResource(string name, double count)
        {
            // Credits go through the property so listeners hear the change; other names are set
            // directly.
            if (name == CreditsResource)
            {
                Credits = count;
            }
            else
            {
                GetResource(name).Count = count;
            }
        }

        public void UpdateResource(Resource resource)
        {
            // A null or nameless resource is ignored.
            if (resource == null || string.IsNullOrEmpty(resource.Name))
            {
                return;
            }
            // Adds to the current count, so a negative Count subtracts. Example: 500 credits plus
            // a resource of -200 leaves 300.
            SetResource(resource.Name, GetResource(resource.Name).Count + resource.Count);
        }

        public void UpdateResources(IEnumerable<Resource> resources)
        {
            if (resources == null)
            {
                return;
            }
            // Applied in order; UpdateResource skips null entries.
            foreach (Resource resource in resources)
            {
                UpdateResource(resource);
            }
        }

        public bool HasFlag(string flag)
        {
            return Flags.Contains(flag);
        }

        public void SetFlag(string flag)
        {
            Flags.Add(flag);
        }

        public void UnsetFlag(string flag)
        {
            Flags.Remove(flag);
        }

        public bool HasString(string key)
        {
            return Strings.ContainsKey(key);
        }

        public string GetString(string key)
        {
            string value;
            // Returns null both for a missing key and for a stored null.
            return Strings.TryGetValue(key, out value) ? value : null;
        }

        public void SetString(string key, string value)
        {
            Strings[key] = value;
        }

        public void UnsetString(string key)
        {
            Strings.Remove(key);
        }

        public DateTime? GetDate(string key)
        {
            DateTime value;
            // Nullable, so a missing key can be told apart from any stored date.
            return Dates.TryGetValue(key, out value) ? value : (DateTime?)null;
        }

        public void SetDate(string key, DateTime value)
        {
            Dates[key] = value;
        }

        public void UpdateLevel()
        {
            LevelWithPercentage current = GameConfig.Instance == null ? null : GameConfig.Instance.CalculateLevelForExp(Exp);
            // Falls back to a new Level numbered 1 when there is no GameConfig or it finds no
            // level for Exp.
            level = current == null ? new Level { LevelNum = 1 } : current.Level;
        }

        // Brings Level up to the user's experience; true when it passed the highest level granted so far.
        // Unless silent (the levels were granted elsewhere, e.g. a synced save), each new level's credits are granted.
        public bool CheckLevelUp(bool silent)
        {
            // Refreshes the level first, so the comparison sees the current Exp.
            UpdateLevel();
            if (Level.LevelNum <= HighestGrantedLevel)
            {
                return false;
            }
            if (!silent)
            {
                // Pays every configured level above the last granted one, up to and including the
                // new one. A jump from level 3 to 5 pays levels 4 and 5.
                foreach (Level crossed in GameConfig.Instance.Levels)
                {
                    if (crossed.LevelNum > HighestGrantedLevel && crossed.LevelNum <= Level.LevelNum)
                    {
                        Credits += crossed.CreditGrant;
                    }
                }
            }
            // Recorded even when silent, so those levels are never paid later.
            HighestGrantedLevel = Level.LevelNum;
            return true;
        }

        public double GetExpRewardForSpin(double bet, double multiplier)
        {
            // Example: bet 100, ExpSpinMultiplier 0.5 and multiplier 2 give 100 experience.
            return bet * Level.ExpSpinMultiplier * multiplier;
        }

        // The daily bonus of the user's level, times an event's credit multiplier; the next one comes DailyBonusMinuteDuration later.
        public Resource CollectBonus()
        {
            double credits = Level.DailyBonus + DailyBonusCreditBuff;
            // With nothing to give, LastCollection is left unchanged and null is returned.
            if (credits <= 0)
            {
                return null;
            }
            // Stamped in local time, just before the credits are added.
            LastCollection = DateTime.Now;
            Credits += credits;
            return new Resource { Name = CreditsResource, Count = credits };
        }

        public void GrantWinPoints(double points)
        {
            // Adds to any existing WinPoints; a positive balance switches ResultMode to WinPoints.
            UpdateResource(new Resource { Name = "WinPoints", Count = points });
        }

        public void CollectMoneyInThePiggyBank(string bankName)
        {
            // The whole bank moves into credits, which fires OnCreditsChanged when the amount is
            // non-zero, and the bank is emptied.
            Credits += MoneyInThePiggyBank;
            MoneyInThePiggyBank = 0;
            int purchased;
            // TryGetValue leaves 0 for a new bank name, so its first collection stores 1.
            PiggyBanksPurchased.TryGetValue(bankName, out purchased);
            PiggyBanksPurchased[bankName] = purchased + 1;
        }

        public void SetViewedHelpForMachine(string machineName)
        {
            // Stored as a flag named "ViewedHelp_" followed by the machine name.
            SetFlag("ViewedHelp_" + machineName);
        }

        public double GetJackpot(string machineName, string jackpotName, double defaultValue)
        {
            double value;
            // Jackpots are keyed as "<machine>:<tier>"; a missing key returns the caller's default
            // without storing it.
            return Jackpots.TryGetValue(machineName + ":" + jackpotName, out value) ? value : defaultValue;
        }

        // The user won the jackpot: it starts again from its start value.
        public void ResetJackpot(string machineName, string jackpotName)
        {
            ProgressiveJackpotConfig config = GameConfig.Instance.GetProgressiveConfigForMachine(machineName);
            // Without a progressive config for the machine, the stored value is left as it was.
            if (config != null)
            {
                Jackpots[machineName + ":" + jackpotName] = config.StartValue(jackpotName);
            }
        }

        // Grows every configured progressive jackpot for the time gone by since the last call; each may meanwhile have been won
        // by another player, and then starts again. Returns those resets.
        public List<ResetEntry> InitJackpotCounters()
        {
            List<ResetEntry> resets = new List<ResetEntry>();
            DateTime now = DateTime.UtcNow;
            // Adds no growth on the first run, and none if the clock went backwards.
            double seconds = JackpotsUpdated == default(DateTime) ? 0 : Math.Max(0, (now - JackpotsUpdated).TotalSeconds);
            // Stamped before the loop, so the next call measures from this moment.
            JackpotsUpdated = now;
            foreach (KeyValuePair<string, ProgressiveJackpotConfig> machine in GameConfig.Instance.ProgressiveJackpotConfigs)
            {
                foreach (ProgressiveJackpotConfig.Tier tier in machine.Value.Jackpots)
                {
                    string key = machine.Key + ":" + tier.Name;
                    double value;
                    // A tier seen for the first time starts at its start value with no win roll.
                    if (!Jackpots.TryGetValue(key, out value))
                    {
                        Jackpots[key] = tier.StartValue;
                        continue;
                    }
                    // The chance of at least one win over the given number of independent seconds
                    // is 1 - (1 - p)^seconds. Example: p = 0.001 over 600 s gives about 0.45; zero
                    // seconds gives 0.
                    if (tier.WinChancePerSecond > 0 && UnityEngine.Random.value < 1 - Math.Pow(1 - tier.WinChancePerSecond, seconds))
                    {
                        // Reports the value the jackpot had just before it is reset.
                        resets.Add(new ResetEntry { MachineName = machine.Key, JackpotName = tier.Name, JackpotValue = value });
                        Jackpots[key] = tier.StartValue;
                        continue;
                    }
                    // Growth is linear in time, and a cap of 0 or less means uncapped. Example:
                    // 5000 + 2 per second × 100 s = 5200, held at 5100 when the cap is 5100.
                    double cap = machine.Value.Cap(tier.Name);
                    value += tier.GrowthPerSecond * seconds;
                    Jackpots[key] = cap > 0 ? Math.Min(value, cap) : value;
                }
            }
            return resets;
        }

        /// <summary>
        /// Shares for places 0, 1 and 2; any later place gets nothing.
        /// </summary>
        public static readonly double[] TournamentRewardShares = { 0.5, 0.3, 0.2 };

        public Tournament GetTournamentForMachine(string machineName)
        {
            Tournament tournament;
            // Tournaments are keyed by machine name, and a missing one gives null.
            return TournamentCollection.Tournaments.TryGetValue(machineName, out tournament) ? tournament : null;
        }

        public void SetTournamentForMachine(string machineName, Tournament tournament)
        {
            TournamentCollection.Tournaments[machineName] = tournament;
        }

        public bool HasTournamentForMachine(string machineName)
        {
            return GetTournamentForMachine(machineName) != null;
        }

        public void ClearTournamentForMachine(string machineName)
        {
            TournamentCollection.Tournaments.Remove(machineName);
        }

        public bool HasTournamentStarted(string machineName)
        {
            Tournament tournament = GetTournamentForMachine(machineName);
            // Started once the UTC clock reaches StartTime; false when there is no tournament.
            return tournament != null && DateTime.UtcNow >= tournament.StartTime;
        }

        public bool HasTournamantStarted(string machineName)
        {
            // Gives the same result as HasTournamentStarted.
            return HasTournamentStarted(machineName);
        }

        public bool HasTournamantExpired(string machineName)
        {
            Tournament tournament = GetTournamentForMachine(machineName);
            // Expired from StartTime + Duration on; false when there is no tournament.
            return tournament != null && DateTime.UtcNow >= tournament.StartTime + tournament.Duration;
        }

        // Moves the opponents along their recorded runs to the time gone by in the tournament.
        public void StepTournament(string machineName)
        {
            Tournament tournament = GetTournamentForMachine(machineName);
            if (tournament == null)
            {
                return;
            }
            TimeSpan elapsed = DateTime.UtcNow - tournament.StartTime;
            foreach (TournamentEntrant opponent in tournament.Opponents)
            {
                // Each point whose time has passed raises the score to its EndScore. Max keeps
                // scores from dropping, so points may come in any order, and a null Recording
                // leaves the opponent as it is.
                foreach (TournamentDataPoint point in opponent.Recording ?? new List<TournamentDataPoint>())
                {
                    if (point.Time <= elapsed)
                    {
                        opponent.CurrentScore = Math.Max(opponent.CurrentScore, point.EndScore);
                    }
                }
            }
        }

        // 0 is first: the opponents that scored more than the user are ahead of them.
        public int GetPlaceInTournament(string machineName)
        {
            Tournament tournament = GetTournamentForMachine(machineName);
            if (tournament == null)
            {
                // Returns -1 without a tournament, and CalculateTournamentRewardForPlace pays 0
                // for that.
                return -1;
            }
            int place = 0;
            foreach (TournamentEntrant opponent in tournament.Opponents)
            {
                // Ties don't push the user back. Example: opponents on 300, 200 and 200 against a
                // user on 200 give place 1.
                if (opponent.CurrentScore > tournament.UserCurrentScore)
                {
                    place++;
                }
            }
            return place;
        }

        // The first three places share the reward pool: half, three tenths and a fifth.
        public double CalculateTournamentRewardForPlace(string machineName, int place)
        {
            Tournament tournament = GetTournamentForMachine(machineName);
            if (tournament == null || place < 0 || place >= TournamentRewardShares.Length)
            {
                return 0;
            }
            // Uses the pool as of now. Example: a pool of 550 at place 1 gives floor(550 × 0.3) =
            // 165.
            return Math.Floor(tournament.CurrentRewardPool * TournamentRewardShares[place]);
        }

        public double GrantTournamentReward(string machineName)
        {
            // Pays into Credits at the current place and pool; the tournament itself stays in the
            // collection.
            double reward = CalculateTournamentRewardForPlace(machineName, GetPlaceInTournament(machineName));
            Credits += reward;
            return reward;
        }

        // A spin in the machine's running tournament: its bet and win count for the user's score and run.
        public void RecordSpin(string machineName, double bet, double win, bool bigWin)
        {
            Tournament tournament = GetTournamentForMachine(machineName);
            // Spins before StartTime, and from StartTime + Duration on, are ignored.
            if (tournament == null || !HasTournamentStarted(machineName) || HasTournamantExpired(machineName))
            {
                return;
            }
            // The score before this spin, kept for the data point.
            double start = tournament.UserCurrentScore;
            tournament.UserTotalBet += bet;
            tournament.UserCurrentScore += win;
            tournament.UserSpinCount++;
            // Stays true once any spin has won.
            tournament.HasWonOneSpin |= win > 0;
            tournament.UserRecording.Add(new TournamentDataPoint { Time = DateTime.UtcNow - tournament.StartTime, StartScore = start, EndScore = tournament.UserCurrentScore });
        }

        public void CompleteTurn(string machineName)
        {
            // Counts a turn only for machines that have a tournament.
            if (HasTournamentForMachine(machineName))
            {
                TournamentCollection.TournamentsPlayed++;
            }
        }

        // Steps every tournament; returns the machines whose tournament is over.
        public List<string> UpdateTournaments()
        {
            List<string> finished = new List<string>();
            // Finished tournaments are only reported here, not removed.
            foreach (string machineName in new List<string>(TournamentCollection.Tournaments.Keys))
            {
                StepTournament(machineName);
                if (HasTournamantExpired(machineName))
                {
                    finished.Add(machineName);
                }
            }
            return finished;
        }

        /// <summary>
        /// Keeps an existing UserID and uses the device ID only when it is empty, then fills null
        /// collections and refreshes Level.
        /// </summary>
        public void EnsureSetup(string deviceID)
        {
            if (string.IsNullOrEmpty(UserID))
            {
                UserID = deviceID;
            }
            EnsureCollections();
            UpdateLevel();
        }

        // A new player: level 1, no experience; when bonusReady the first daily bonus can be collected at once.
        public void SetupNewUser(bool bonusReady = true)
        {
            Exp = 0;
            UpdateLevel();
            // Marks the starting level as already granted, so CheckLevelUp pays nothing for it.
            HighestGrantedLevel = Level.LevelNum;
            BetMultiplier = 1;
            // MinValue puts the last collection as far back as a DateTime can go.
            LastCollection = bonusReady ? DateTime.MinValue : DateTime.Now;
        }

        // Saves written by older versions, or trimmed for the web (TalvirioPersistence), may lack some parts.
        public void PrepForSave()
        {
            EnsureCollections();
        }

        public User ToSavableDeepCopy()
        {
            // Deep-copies by a JSON round trip with CopySettings. Members marked JsonIgnore,
            // private fields such as the level cache, and event subscribers are not carried over.
            return JsonConvert.DeserializeObject<User>(JsonConvert.SerializeObject(this, CopySettings), CopySettings);
        }

        private double Multiplier(string resourceName)
        {
            Resource multiplier;
            // A missing multiplier resource counts as 1, and unlike GetResource this lookup
            // doesn't add the name.
            return Resources.TryGetValue(resourceName, out multiplier) ? multiplier.Count : 1;
        }

        private void EnsureCollections()
        {
            // Null-coalesces each persisted collection listed here, down to BuffManager's buff
            // list, so a loaded incomplete save can be used without null checks.
            Resources = Resources ?? new Dictionary<string, Resource>();
            Flags = Flags ?? new HashSet<string>();
            Strings = Strings ?? new Dictionary<string, string>();
            Dates = Dates ?? new Dictionary<string, DateTime>();
            Stats = Stats ?? new Stats();
            FeaturedMachines = FeaturedMachines ?? new List<string>();
            MachinesPendingUnlock = MachinesPendingUnlock ?? new List<string>();
            SaleTimestamps = SaleTimestamps ?? new Dictionary<string, DateTime>();
            ScheduledPromotionalEvents = ScheduledPromotionalEvents ?? new List<string>();
            ActivePromotionalEvents = ActivePromotionalEvents ?? new List<string>();
            SeenPromotionalEvents = SeenPromotionalEvents ?? new List<string>();
            PendingIncentives = PendingIncentives ?? new List<Incentive>();
            CollectedIncentives = CollectedIncentives ?? new HashSet<string>();
            PendingGiftSends = PendingGiftSends ?? new Dictionary<string, DateTime>();
            FBFriends = FBFriends ?? new Dictionary<string, FBFriend>();
            Challenges = Challenges ?? new Dictionary<string, ChallengeData>();
            Missions = Missions ?? new Dictionary<string, MissionData>();
            Stages = Stages ?? new Dictionary<int, StageData>();
            PiggyBanksPurchased = PiggyBanksPurchased ?? new Dictionary<string, int>();
            PotentiallyUnconsumedSkus = PotentiallyUnconsumedSkus ?? new Dictionary<string, LeftOverPurchase>();
            TournamentCollection = TournamentCollection ?? new TournamentCollection();
            Jackpots = Jackpots ?? new Dictionary<string, double>();
            BuffManager = BuffManager ?? new BuffManager();
            BuffManager.ActiveBuffs = BuffManager.ActiveBuffs ?? new List<Buff>();
        }
    }
}
