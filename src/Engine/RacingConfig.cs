using System.Collections.Generic;

namespace Engine
{
	// One stage of the race: each contender runs MovePerSymbol for each of its symbol (ContenderSymbols[i]) that lands; every
	// SmallRewardFrequency (MediumRewardFrequency) part of FinishLineDistance the leader passes pays SmallReward (MediumReward)
	// times the bet when the player's contender leads, and reaching the finish line pays GoalReward times the bet.
	public class RacingConfig
	{
		public float FinishLineDistance { get; set; } = 100;
		public float SmallRewardFrequency { get; set; } = 0.1f;
		public float MediumRewardFrequency { get; set; } = 0.5f;
		public double SmallReward { get; set; } = 1;
		public double MediumReward { get; set; } = 5;
		public double GoalReward { get; set; } = 20;
		public float MovePerSymbol { get; set; } = 1;
		public List<string> ContenderSymbols { get; set; } = new List<string>();
	}
}
