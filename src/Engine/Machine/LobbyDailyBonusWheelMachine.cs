/*
 * A lobby wheel that also allows one free spin each time DailyBonusMinuteDuration minutes have
 * passed since User.LastCollection. That free spin restarts the timer instead of spending a
 * WheelSpins resource. Its payouts are scaled by the user's "DailyBonusCreditMultiplier" resource
 * when the user has one.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Engine.Machine
{
    public class LobbyDailyBonusWheelMachine : LobbyWheelMachine
    {
        private const string CreditMultiplierKey = "DailyBonusCreditMultiplier";

        public LobbyDailyBonusWheelMachine(List<WheelReward> rewards, List<WheelRewardPayout> payouts, Random random, User user)
            : base(rewards, payouts, random, user)
        {
        }

        public override bool CanSpin()
        {
            // && binds tighter than ||, so either a ready daily spin with rewards on the wheel, or
            // a paid spin the base class allows, is enough.
            return Rewards.Count > 0 && IsDailySpinReady() || base.CanSpin();
        }

        public override Dictionary<string, double> GetPayoutMap()
        {
            Resource multiplier;
            if (!User.Resources.TryGetValue(CreditMultiplierKey, out multiplier))
            {
                return base.GetPayoutMap();
            }
            // Example: a payout of 1000 with a multiplier count of 2 pays 2000.
            return base.GetPayoutMap().ToDictionary(p => p.Key, p => p.Value * multiplier.Count);
        }

        protected override void UseSpin()
        {
            if (IsDailySpinReady())
            {
                // The daily spin is preferred over a paid spin whenever it is ready.
                User.LastCollection = DateTime.Now;
            }
            else
            {
                base.UseSpin();
            }
        }

        private bool IsDailySpinReady()
        {
            // The comparison is strict, so at exactly the duration the spin is not yet ready.
            return DateTime.Now - User.LastCollection > TimeSpan.FromMinutes(User.DailyBonusMinuteDuration);
        }
    }
}
