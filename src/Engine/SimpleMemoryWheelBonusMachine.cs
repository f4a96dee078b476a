using System.Collections.Generic;
using System.Linq;

namespace Engine
{
    // A wheel that remembers: each turn takes one of the bet resource and selects a slice not won yet in this round, paying its
    // bet multiplier times the bet. The round (and the memory) ends with the last of the bet resource.
    public class SimpleMemoryWheelBonusMachine : ISlotMachine
    {
        public SimpleMemoryWheelBonusMachine(SimpleMemoryWheelConfig config)
        {
            Config = config;
        }

        public SimpleMemoryWheelConfig Config { get; private set; }
        SlotConfig ISlotMachine.Config { get { return null; } }
        public List<int> Eliminated { get; private set; } = new List<int>();
        public SimpleMemoryWheelResult LastResult { get; private set; }

        public string GetBetResourceName()
        {
            return Config.BetResource;
        }

        public bool ShouldAutoSpinInTransition()
        {
            return Config.AutoSpin;
        }

        public List<double> GetPayouts(double betAmount)
        {
            return Config.Payouts.Select(p => p.BetMultiplier * betAmount).ToList();
        }

        // The turn's slice is the spin's only final position.
        public Spin Spin(double betAmount, User user, SpinOptions options)
        {
            options = options ?? new SpinOptions();
            Spin spin = new Spin { BetAmount = betAmount, SpinOptions = options };
            spin.Result.SpinCost = new Resource { Name = GetBetResourceName(), Count = -1 };
            user.UpdateResource(spin.Result.SpinCost);
            if (Eliminated.Count >= Config.Payouts.Count)
            {
                Eliminated.Clear();
            }
            List<int> open = Enumerable.Range(0, Config.Payouts.Count).Except(Eliminated).ToList();
            int index = open[options.Next(open.Count)];
            LastResult = new SimpleMemoryWheelResult { Selected = new List<int> { index }, PreviouslyEliminated = new List<int>(Eliminated) };
            Eliminated.Add(index);
            spin.Result.FinalPositions.Add(index);
            Winning winning = new Winning { Reward = new Resource { Name = "Credits", Count = Config.Payouts[index].BetMultiplier * betAmount } };
            spin.Result.Winnings.Add(winning);
            user.UpdateResource(winning.Reward);
            if (user.GetResource(GetBetResourceName()).Count <= 0)
            {
                Eliminated.Clear();
            }
            return spin;
        }
    }
}
