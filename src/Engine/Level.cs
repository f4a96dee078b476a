/*
 * One level's settings as settable values; unset numbers stay 0, strings and the array null.
 */
namespace Engine
{
    public class Level
    {
        public int LevelNum { get; set; }
        public double RequiredExp { get; set; }
        public double CreditGrant { get; set; }
        public double DailyBonus { get; set; }
        /// <summary>
        /// Starts at 1, not 0, when left unset.
        /// </summary>
        public double ExpSpinMultiplier { get; set; } = 1;
        public string DialogType { get; set; }
        public int RocketCardGrant { get; set; }
        public double WinPointsOnCollect { get; set; }
        public double LowBalanceThreshold0 { get; set; }
        public double[] DailyBonusCreditReward { get; set; }
    }
}
