/*
 * Keeps one stage of a race between spins. Race moves every contender by a random amount and
 * compares the leader's progress with the medium and small reward marks. It credits a reached
 * reward to the user only when the selected contender leads, and it adds what to show to the spin.
 * Each mark moves on by its frequency once it is passed. InitRace resets the contenders and marks
 * for a stage; Race never calls it, so the caller checks GoalReached to move on.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Engine
{
    // A race along the spins: each spin moves every contender; when the leader passes a reward marker the reward is paid if the
    // leader is the player's contender. The stage ends when the leader reaches the finish line.
    public class RacingFeature
    {
        public RacingFeature(List<RacingConfig> configs)
        {
            Configs = configs;
            // InitRace reads Configs, so Configs is set first; the race opens at stage 0.
            InitRace(0);
        }

        public List<RacingConfig> Configs { get; private set; }
        public int CurrentStage { get; private set; }
        public int SelectedContender { get; set; }
        public List<RacingContender> RacingContenders { get; private set; }
        public float SmallRewardProgress { get; private set; }
        public float MediumRewardProgress { get; private set; }

        public RacingConfig CurrentRacingConfig
        {
            get { return Configs[CurrentStage]; }
        }

        public float Progress
        {
            get { return Math.Min(1f, GetLeadingContender().CurrentDistance / CurrentRacingConfig.FinishLineDistance); }
        }

        public bool GoalReached
        {
            get { return Progress >= 1f; }
        }

        public void InitRace(int stage)
        {
            // Stages past the last config replay the last one; Configs needs at least one entry.
            CurrentStage = Math.Min(stage, Configs.Count - 1);
            RacingContenders = Enumerable.Range(0, CurrentRacingConfig.Contenders).Select(i => new RacingContender()).ToList();
            SmallRewardProgress = CurrentRacingConfig.SmallRewardFrequency;
            MediumRewardProgress = CurrentRacingConfig.MediumRewardFrequency;
        }

        public RacingContender GetLeadingContender()
        {
            // OrderByDescending keeps list order on ties, so the earliest contender counts as the
            // leader.
            return RacingContenders.OrderByDescending(c => c.CurrentDistance).First();
        }

        // Moves the race one spin on; pays a reward the player's contender reaches, and adds what to show to the spin.
        public RacingDisplayMechanic Race(Spin spin, User user, Random random)
        {
            RacingConfig config = CurrentRacingConfig;
            RacingDisplayMechanic display = new RacingDisplayMechanic();
            foreach (RacingContender contender in RacingContenders)
            {
                contender.CurrentMoveAmount = config.MinMove + (float)random.NextDouble() * (config.MaxMove - config.MinMove);
                contender.CurrentDistance += contender.CurrentMoveAmount;
            }
            // The track shows each contender by its lead over the last one.
            float last = RacingContenders.Min(c => c.CurrentDistance);
            // Example: distances 5, 8 and 6 give advantages 0, 3 and 1.
            RacingContenders.ForEach(c => c.DistanceAdvantage = c.CurrentDistance - last);
            bool playerLeads = GetLeadingContender() == RacingContenders[SelectedContender];
            float progress = Progress;
            // The leader can gain at most MaxMove on the next spin, so this bounds the progress
            // the next spin can reach.
            float next = Math.Min(1f, (GetLeadingContender().CurrentDistance + config.MaxMove) / config.FinishLineDistance);
            // Medium is checked before small, so one spin pays at most one reward. Each mark moves
            // by one frequency, so a spin that jumps two marks leaves the next spin to pay the
            // second.
            if (progress >= MediumRewardProgress)
            {
                display.ShowMediumRewardAnimation = playerLeads;
                display.ShowMediumRewardAnimationLoss = !playerLeads;
                display.RewardAmount = playerLeads ? config.MediumReward * spin.BetAmount : 0;
                MediumRewardProgress += config.MediumRewardFrequency;
                // Example: with a small frequency of 0.1, a medium win at progress 0.52 puts the
                // small mark at 0.62 at least, so the same stretch is not paid twice.
                SmallRewardProgress = Math.Max(SmallRewardProgress, progress + config.SmallRewardFrequency);
            }
            else if (progress >= SmallRewardProgress)
            {
                display.ShowSmallRewardAnimation = playerLeads;
                display.ShowSmallRewardAnimationLoss = !playerLeads;
                display.RewardAmount = playerLeads ? config.SmallReward * spin.BetAmount : 0;
                SmallRewardProgress += config.SmallRewardFrequency;
            }
            // Only a win, not a loss, hides the approach animation of the mark just reached.
            display.ShowPreMediumRewardAnimation = !display.ShowMediumRewardAnimation && next >= MediumRewardProgress;
            display.ShowPreSmallRewardAnimation = !display.ShowSmallRewardAnimation && next >= SmallRewardProgress;
            if (display.RewardAmount > 0)
            {
                Resource reward = new Resource { Name = "Credits", Count = display.RewardAmount };
                spin.Result.WinningResources.Add(reward);
                user.UpdateResource(reward);
            }
            spin.Result.DisplayMechanics.Add(display);
            return display;
        }
    }
}
