/*
 * The game's economy is read from a JSON stream by populating a fresh instance, so any setting the
 * JSON omits keeps its initializer value, such as XpPerDoober 1 and MaxXpDoobers 10. Variant
 * settings are read through JsonIgnore properties that return the current variant, or a new empty
 * object when there is none. Level progress, XP doobers and the per-machine jackpot and tournament
 * lookups all work from these loaded tables. Instance is the shared copy, and it is set from
 * outside this class.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Engine.Config;
using Newtonsoft.Json;

namespace Engine
{
    // The game's economy (Game.bytes, JSON): levels, progressive jackpots, tournaments, achievements and the managed settings,
    // several of them in variants that experiments choose between.
    public class GameConfig
    {
        /// <summary>
        /// One entry of VIPPoints, pairing a level number with a points value.
        /// </summary>
        public class VIPPointGrant
        {
            public int Level { get; set; }
            public double Points { get; set; }
        }

        /// <summary>
        /// This is the prefix of each machine's XP resource; GetMachineXP appends the bundle name
        /// to it.
        /// </summary>
        public const string MachineXPResource = "MachineXP_";

        public static GameConfig Instance { get; set; }

        public GameConfig()
        {
        }

        /// <summary>
        /// PopulateObject fills this instance instead of making a new one, which keeps the defaults
        /// above. Disposing the reader also closes the caller's stream.
        /// </summary>
        public GameConfig(Stream stream)
        {
            using (StreamReader reader = new StreamReader(stream))
            {
                JsonConvert.PopulateObject(reader.ReadToEnd(), this);
            }
        }

        public int Version { get; set; }
        public ConfigVariants<List<Level>> LevelVariants { get; set; } = new ConfigVariants<List<Level>>();
        public ConfigVariants<List<Level>> MachineLevelVariants { get; set; } = new ConfigVariants<List<Level>>();
        public ConfigVariants<List<AchievementGroupReward>> AchievementGroupRewardVariants { get; set; } = new ConfigVariants<List<AchievementGroupReward>>();
        public ConfigVariants<ManagedGameConfig> ManagedGameConfigVariants { get; set; } = new ConfigVariants<ManagedGameConfig>();
        public Dictionary<string, ProgressiveJackpotConfig> ProgressiveJackpotConfigs { get; set; } = new Dictionary<string, ProgressiveJackpotConfig>();
        public Dictionary<string, TournamentConfig> TournamentConfigs { get; set; } = new Dictionary<string, TournamentConfig>();
        /// <summary>
        /// This has no initializer, unlike the other collections, so it stays null when the JSON
        /// has no VIPPoints.
        /// </summary>
        public List<VIPPointGrant> VIPPoints { get; set; }
        public List<WheelReward> WheelRewards { get; set; } = new List<WheelReward>();
        public ConfigVariants<List<WheelRewardPayout>> WheelRewardPayoutVariants { get; set; } = new ConfigVariants<List<WheelRewardPayout>>();
        public ConfigVariants<List<WheelReward>> WheelFTUEVariants { get; set; } = new ConfigVariants<List<WheelReward>>();
        public double XpPerDoober { get; set; } = 1;
        public int MaxXpDoobers { get; set; } = 10;
        public int MaxFtueSeedsSpins { get; set; }
        /// <summary>
        /// Maps an experiment name to its variant number. SetExperimentValues merges into it, and
        /// DefaultMinBet reads it.
        /// </summary>
        public Dictionary<string, int> ExperimentValues { get; set; } = new Dictionary<string, int>();

        [JsonIgnore]
        public List<Level> Levels
        {
            // When there is no current variant, a new list is returned on each call, so anything
            // added to it is lost.
            get { return LevelVariants.Current ?? new List<Level>(); }
        }

        [JsonIgnore]
        public List<WheelRewardPayout> WheelRewardPayouts
        {
            get { return WheelRewardPayoutVariants.Current ?? new List<WheelRewardPayout>(); }
        }

        [JsonIgnore]
        public List<Level> MachineLevels
        {
            get { return MachineLevelVariants.Current ?? new List<Level>(); }
        }

        [JsonIgnore]
        public List<AchievementGroupReward> AchievementGroupRewards
        {
            get { return AchievementGroupRewardVariants.Current ?? new List<AchievementGroupReward>(); }
        }

        [JsonIgnore]
        public ManagedGameConfig ManagedGameConfig
        {
            get { return ManagedGameConfigVariants.Current ?? new ManagedGameConfig(); }
        }

        // The version of a Game.bytes without keeping it (a downloaded file is only looked at).
        public static int FindVersionNumber(Stream stream)
        {
            // A full config is built only to read Version, and the stream is closed afterwards.
            return new GameConfig(stream).Version;
        }

        public static double GetMachineXP(BundleDescription bundle, User user)
        {
            return user.GetResource(MachineXPResource + bundle.Name).Count;
        }

        /// <summary>
        /// Only the level table switches variant here; the other variant sets keep theirs.
        /// </summary>
        public void SetLevelVariant(int variant)
        {
            LevelVariants.SetVariant(variant);
        }

        public void SetExperimentValues(Dictionary<string, int> values)
        {
            // Incoming keys overwrite existing ones, and keys that are not passed in are kept.
            foreach (KeyValuePair<string, int> value in values)
            {
                ExperimentValues[value.Key] = value.Value;
            }
        }

        // Variant 1 of the "Bets" experiment starts a machine at its lowest bet.
        public bool DefaultMinBet()
        {
            int bets;
            // A missing "Bets" key gives false.
            return ExperimentValues.TryGetValue("Bets", out bets) && bets == 1;
        }

        /// <summary>
        /// Returns null when there are no levels. On equal LevelNum, the first one found is kept.
        /// </summary>
        public Level HighestLevel()
        {
            Level highest = null;
            foreach (Level level in Levels)
            {
                if (highest == null || level.LevelNum > highest.LevelNum)
                {
                    highest = level;
                }
            }
            return highest;
        }

        /// <summary>
        /// current is the highest LevelNum whose RequiredExp is at most exp, and next is the lowest
        /// LevelNum whose RequiredExp is above it. Example: levels 1 at 0, 2 at 100 and 3 at 300
        /// with exp 150 give level 2 at 0.25.
        /// </summary>
        public LevelWithPercentage CalculateLevelForExp(double exp)
        {
            Level current = null;
            Level next = null;
            foreach (Level level in Levels)
            {
                if (level.RequiredExp <= exp)
                {
                    if (current == null || level.LevelNum > current.LevelNum)
                    {
                        current = level;
                    }
                }
                else if (next == null || level.LevelNum < next.LevelNum)
                {
                    next = level;
                }
            }
            if (current == null)
            {
                // When exp is below every level, the result is the lowest level still out of reach
                // at 0%, or a new level 1 when there are no levels at all.
                return new LevelWithPercentage { Level = next ?? new Level { LevelNum = 1 }, Percent = 0 };
            }
            // The top level reports 1. Otherwise the denominator is always positive, because
            // next.RequiredExp is above exp and current.RequiredExp is at most exp.
            float percent = next == null ? 1f : (float)((exp - current.RequiredExp) / (next.RequiredExp - current.RequiredExp));
            return new LevelWithPercentage { Level = current, Percent = percent };
        }

        // One XP doober flies for every XpPerDoober of experience (scaled by the level's XP multiplier), at least one, at most MaxXpDoobers.
        public int NumberOfXpDoobers(int levelNum, double exp)
        {
            if (exp <= 0)
            {
                return 0;
            }
            Level level = Levels.Find(l => l.LevelNum == levelNum);
            // An unknown level, or a multiplier of zero or less, counts as a multiplier of 1.
            double perDoober = XpPerDoober * (level == null || level.ExpSpinMultiplier <= 0 ? 1 : level.ExpSpinMultiplier);
            // Example: XpPerDoober 1, a multiplier of 2 and exp 7 give ceil(3.5) = 4 doobers,
            // while exp 50 is capped at 10. The floor of 1 wins even when MaxXpDoobers is below 1.
            return (int)Math.Max(1, Math.Min(MaxXpDoobers, Math.Ceiling(exp / perDoober)));
        }

        public bool HasProgressiveConfigForMachine(string machineName)
        {
            // A null name returns false instead of reaching ContainsKey, which throws on a null
            // key.
            return machineName != null && ProgressiveJackpotConfigs.ContainsKey(machineName);
        }

        public ProgressiveJackpotConfig GetProgressiveConfigForMachine(string machineName)
        {
            ProgressiveJackpotConfig config;
            // A null name, or a machine with no entry, gives null.
            return machineName != null && ProgressiveJackpotConfigs.TryGetValue(machineName, out config) ? config : null;
        }

        public bool HasTournamentConfigForMachine(string machineName)
        {
            return machineName != null && TournamentConfigs.ContainsKey(machineName);
        }

        public TournamentConfig GetTournamentConfigForMachine(string machineName)
        {
            TournamentConfig config;
            return machineName != null && TournamentConfigs.TryGetValue(machineName, out config) ? config : null;
        }
    

        public ConfigVariants<List<Achievement>> AchievementVariants { get; set; } = new ConfigVariants<List<Achievement>>();

        [JsonIgnore]
        public List<Achievement> Achievements
        {
            get { return AchievementVariants.Current ?? new List<Achievement>(); }
        }

        // The achievements of a group that the user has still to complete.
        public List<Achievement> GetActiveAchievements(User user, int group)
        {
            // Each call filters the current achievement list again, asking every achievement in
            // the group whether this user has completed it.
            return Achievements.FindAll(a => a.Group == group && !a.IsComplete(user));
        }
    
}
}
