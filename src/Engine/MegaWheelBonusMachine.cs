using System;
using System.Collections.Generic;
using System.Linq;

namespace Engine
{
    // A wheel whose slices stop in proportion to their size. A slice pays its bet multiplier times the bet and the wheel multiplier;
    // the grand jackpot slice pays the user's progressive grand jackpot when the bet qualifies for it.
    public class MegaWheelBonusMachine : ISlotMachine
    {
        public MegaWheelBonusMachine(MegaWheelConfig config)
        {
            Config = config;
        }

        public MegaWheelConfig Config { get; private set; }
        SlotConfig ISlotMachine.Config { get { return null; } }

        public string GetBetResourceName()
        {
            return Config.BetResource;
        }

        public bool ShouldAutoSpinInTransition()
        {
            return Config.AutoSpin;
        }

        public static int DrawIndex(IEnumerable<SpinningWheelSlice> slices, Random random)
        {
            List<double> weights = slices.Select(s => s.SliceSize > 0 ? s.SliceSize : 1).ToList();
            double draw = random.NextDouble() * weights.Sum();
            int index = 0;
            while (index < weights.Count - 1 && draw >= weights[index])
            {
                draw -= weights[index++];
            }
            return index;
        }

        public int GetTotalWheelSpinsByResourceFlag(User user)
        {
            return Math.Max(1, (int)user.GetResource(MegaWheelConfig.WHEEL_TOTAL_SPIN_RESOURCE_NAME).Count);
        }

        public int GetWheelMultiplierByResourceFlag(User user)
        {
            return Math.Max(1, (int)user.GetResource(MegaWheelConfig.WHEEL_MULTIPLIER_RESOURCE_NAME).Count);
        }

        // Spins the wheel: index is the slice it stops on, wheel the wheel's name; grant: pay the reward to the user here.
        public Resource GetResult(double bet, out int index, out string wheel, User user, bool grant, Random random)
        {
            index = DrawIndex(Config.Payouts, random ?? new Random());
            wheel = Config.Name;
            MegaWheelPayout payout = Config.Payouts[index];
            Resource reward = new Resource { Name = "Credits", Count = payout.BetMultiplier * bet * GetWheelMultiplierByResourceFlag(user) };
            ProgressiveJackpotConfig jackpot = GameConfig.Instance != null ? GameConfig.Instance.GetProgressiveConfigForMachine(Config.Name) : null;
            if (payout.JackpotType == "GrandJackpot" && jackpot != null && bet >= jackpot.MinBet)
            {
                reward.Count = user.GetJackpot(Config.Name, payout.JackpotType, 0);
                user.ResetJackpot(Config.Name, payout.JackpotType);
            }
            if (grant)
            {
                user.UpdateResource(reward);
            }
            return reward;
        }

        // A turn of this machine takes one of its bet resource; the wheel itself is spun by its view through GetResult.
        public Spin Spin(double betAmount, User user, SpinOptions options)
        {
            Spin spin = new Spin { BetAmount = betAmount, SpinOptions = options };
            spin.Result.SpinCost = new Resource { Name = GetBetResourceName(), Count = -1 };
            user.UpdateResource(spin.Result.SpinCost);
            return spin;
        }
    }
}
