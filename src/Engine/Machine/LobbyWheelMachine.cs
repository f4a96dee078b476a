/*
 * A weighted prize wheel paid in credits. Spin checks CanSpin, uses a spin, draws a reward by
 * weight, then looks up that reward's type in the payout row for the user's level and adds the
 * amount to User.Credits. Subclasses change when a spin is allowed, how it is paid for and what
 * the payouts are through the virtual members.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Engine.Machine
{
    public class LobbyWheelMachine
    {
        public const string SpinAmountKey = "WheelSpins";

        protected List<WheelReward> Rewards { get; private set; }
        protected List<WheelRewardPayout> Payouts { get; private set; }
        protected User User { get; private set; }
        private readonly Random random;

        public LobbyWheelMachine(List<WheelReward> rewards, List<WheelRewardPayout> payouts, Random random, User user)
        {
            Rewards = rewards ?? new List<WheelReward>();
            Payouts = payouts ?? new List<WheelRewardPayout>();
            // A null Random is replaced by a new one.
            this.random = random ?? new Random();
            User = user;
        }

        public virtual bool CanSpin()
        {
            return Rewards.Count > 0 && User.GetResource(SpinAmountKey).Count >= 1;
        }

        public virtual Dictionary<string, double> GetPayoutMap()
        {
            if (Payouts.Count == 0)
            {
                return new Dictionary<string, double>();
            }
            // The row is the level minus one, clamped to the table. Example: with 10 rows, level 1
            // uses row 0 and level 50 uses row 9.
            int row = Math.Max(0, Math.Min(User.Level.LevelNum - 1, Payouts.Count - 1));
            // A copy is returned, so a subclass scaling it leaves the config untouched.
            return new Dictionary<string, double>(Payouts[row].Payouts);
        }

        public LobbyWheelResult Spin()
        {
            if (!CanSpin())
            {
                // Returns null when no spin is allowed, and nothing is spent.
                return null;
            }
            UseSpin();
            // Example: with weights 3 and 1, a draw of 3.5 falls to 0.5 after the first reward and
            // -0.5 after the second, so the second is chosen.
            double draw = random.NextDouble() * Rewards.Sum(r => r.Weight);
            // The last reward is kept if the draw never drops below zero, as happens when every
            // weight is zero.
            WheelReward reward = Rewards.Last();
            foreach (WheelReward candidate in Rewards)
            {
                draw -= candidate.Weight;
                if (draw < 0)
                {
                    reward = candidate;
                    break;
                }
            }
            double gain;
            // A reward type with no payout entry pays 0.
            GetPayoutMap().TryGetValue(reward.RewardType, out gain);
            User.Credits += gain;
            return new LobbyWheelResult(reward, gain);
        }

        protected virtual void UseSpin()
        {
            User.GetResource(SpinAmountKey).Count -= 1;
        }
    }
}
