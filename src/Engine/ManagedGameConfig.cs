namespace Engine
{
    // The tunable part of the game config (GameConfig.ManagedGameConfigVariants, one per "GameConfig" experiment variant).
    public class ManagedGameConfig
    {
        public int ConfigVersion { get; set; }
        public string DailyBonusType { get; set; } = "CollectCoin";
        public string MachineUIType { get; set; }
        public double CreditRollupExponent { get; set; }
        public int DailyChallengeRequiredNum { get; set; }
        // Negative: not configured, the survey pays its own default.
        public double NPSSurveyReward { get; set; } = -1;
        public bool NoExpOnSpin { get; set; }
        public bool ShowDiamondTooltip { get; set; }
        public double ManagedGraceDays { get; set; }
        public double ManagedUpperBandDailyBump { get; set; }
        public double ManagedUpperBandDailyBumpTime { get; set; }
    }
}
