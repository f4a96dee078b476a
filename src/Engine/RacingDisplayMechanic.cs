namespace Engine
{
	// What the race showed on a spin: a reward checkpoint coming near (Pre), passed by the player's contender (won RewardAmount)
	// or by another one (Loss).
	public class RacingDisplayMechanic : DisplayMechanic
	{
		public bool ShowPreSmallRewardAnimation { get; set; }
		public bool ShowSmallRewardAnimation { get; set; }
		public bool ShowSmallRewardAnimationLoss { get; set; }
		public bool ShowPreMediumRewardAnimation { get; set; }
		public bool ShowMediumRewardAnimation { get; set; }
		public bool ShowMediumRewardAnimationLoss { get; set; }
		public bool GoalReached { get; set; }
		public double RewardAmount { get; set; }
	}
}
