namespace Engine
{
    // A racing stage (SlotConfig "RacingConfig"): the finish line, the contenders' move per spin, and the small and medium rewards
    // (bet multipliers) met every SmallRewardFrequency / MediumRewardFrequency of the distance.
    public class RacingConfig
    {
        public float FinishLineDistance { get; set; } = 100f;
        public int Contenders { get; set; } = 4;
        public float MinMove { get; set; } = 1f;
        public float MaxMove { get; set; } = 5f;
        public float SmallRewardFrequency { get; set; } = 0.1f;
        public float MediumRewardFrequency { get; set; } = 0.25f;
        public double SmallReward { get; set; } = 1;
        public double MediumReward { get; set; } = 5;
    }
}
