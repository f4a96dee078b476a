namespace Engine
{
    // What a spin's race move shows: a reward about to be reached, reached by the player's contender (won) or by another (lost).
    public class RacingDisplayMechanic : DisplayMechanic
    {
        public double RewardAmount { get; set; }
        public bool ShowPreSmallRewardAnimation { get; set; }
        public bool ShowSmallRewardAnimation { get; set; }
        public bool ShowSmallRewardAnimationLoss { get; set; }
        public bool ShowPreMediumRewardAnimation { get; set; }
        public bool ShowMediumRewardAnimation { get; set; }
        public bool ShowMediumRewardAnimationLoss { get; set; }
    }
}
