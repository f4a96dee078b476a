using System;
using System.Collections.Generic;
using System.Linq;

namespace Engine
{
	// A race along the spins (see RacingConfig): the contenders advance by their symbols landed; the player backs one of them.
	public class RacingFeature : ISlotFeature
	{
		private readonly List<RacingConfig> m_configs;

		public RacingFeature(List<RacingConfig> configs)
		{
			m_configs = configs;
			InitRace(0);
		}

		public int CurrentStage { get; private set; }
		public int PlayerContender { get; private set; }
		public List<RacingContender> RacingContenders { get; private set; }

		public RacingConfig CurrentRacingConfig
		{
			get { return m_configs[CurrentStage]; }
		}

		// The leader's part of the way to the finish line, 0 to 1.
		public float Progress
		{
			get { return Math.Min(1, GetLeadingContender().CurrentDistance / CurrentRacingConfig.FinishLineDistance); }
		}

		public bool GoalReached
		{
			get { return Progress >= 1; }
		}

		// Where the next small (medium) reward stands, as a part of the way.
		public float SmallRewardProgress
		{
			get { return NextCheckpoint(CurrentRacingConfig.SmallRewardFrequency); }
		}

		public float MediumRewardProgress
		{
			get { return NextCheckpoint(CurrentRacingConfig.MediumRewardFrequency); }
		}

		// A new race (from the start of the current stage) with the player backing the given contender.
		public void InitRace(int playerContender)
		{
			PlayerContender = playerContender;
			RacingContenders = CurrentRacingConfig.ContenderSymbols.Select(s => new RacingContender { Symbol = s }).ToList();
		}

		public RacingContender GetLeadingContender()
		{
			return RacingContenders.OrderByDescending(c => c.CurrentDistance).FirstOrDefault() ?? new RacingContender();
		}

		public void OnSpin(SlotMachine machine, Spin spin, User user)
		{
			if (GoalReached)
			{
				CurrentStage = (CurrentStage + 1) % m_configs.Count;
				InitRace(PlayerContender);
			}
			RacingConfig config = CurrentRacingConfig;
			float before = Progress;
			foreach (RacingContender contender in RacingContenders)
			{
				contender.CurrentMoveAmount = spin.Result.MachineSymbols.Sum(reel => reel.Count(s => s.Name == contender.Symbol)) * config.MovePerSymbol;
				contender.CurrentDistance += contender.CurrentMoveAmount;
			}
			float last = RacingContenders.Select(c => c.CurrentDistance).DefaultIfEmpty(0).Min();
			RacingContenders.ForEach(c => c.DistanceAdvantage = c.CurrentDistance - last);
			bool playerLeads = RacingContenders.IndexOf(GetLeadingContender()) == PlayerContender;
			RacingDisplayMechanic display = new RacingDisplayMechanic { GoalReached = GoalReached };
			int small = Passed(before, config.SmallRewardFrequency);
			int medium = Passed(before, config.MediumRewardFrequency);
			display.ShowSmallRewardAnimation = small > 0 && playerLeads;
			display.ShowSmallRewardAnimationLoss = small > 0 && !playerLeads;
			display.ShowMediumRewardAnimation = medium > 0 && playerLeads;
			display.ShowMediumRewardAnimationLoss = medium > 0 && !playerLeads;
			display.ShowPreSmallRewardAnimation = IsNear(config.SmallRewardFrequency);
			display.ShowPreMediumRewardAnimation = IsNear(config.MediumRewardFrequency);
			if (playerLeads)
			{
				display.RewardAmount = (small * config.SmallReward + medium * config.MediumReward + (GoalReached ? config.GoalReward : 0)) * spin.BetAmount;
			}
			if (display.RewardAmount > 0)
			{
				Resource reward = new Resource { Name = "Credits", Count = display.RewardAmount };
				spin.Result.WinningResources.Add(reward);
				user.UpdateResource(reward);
			}
			spin.Result.DisplayMechanics.Add(display);
		}

		// The checkpoints of the given spacing that the leader passed since it stood at the given progress.
		private int Passed(float before, float frequency)
		{
			return frequency <= 0 ? 0 : (int)Math.Floor(Math.Min(Progress, 1 - 1e-6f) / frequency) - (int)Math.Floor(before / frequency);
		}

		private float NextCheckpoint(float frequency)
		{
			return frequency <= 0 ? 1 : Math.Min(1, ((int)Math.Floor(Progress / frequency) + 1) * frequency);
		}

		// The next checkpoint is within half its spacing.
		private bool IsNear(float frequency)
		{
			return frequency > 0 && !GoalReached && NextCheckpoint(frequency) < 1 && NextCheckpoint(frequency) - Progress <= frequency / 2;
		}
	}
}
