using System.Collections.Generic;
using System.Linq;

namespace Engine
{
    // Random wild multiplier: a spin whose wins run through a wild draws one of the config's "RandomWildMultipliers" and
    // multiplies those wins by it.
    public class RandomWildMultiplierFeature : ISlotFeature
    {
        public void OnSpin(SlotMachine machine, Spin spin, User user)
        {
            List<int> multipliers = machine.Config.RandomWildMultipliers;
            RandomWildMultiplierDisplayMechanic display = new RandomWildMultiplierDisplayMechanic();
            spin.Result.DisplayMechanics.Add(display);
            List<Winning> wild = spin.Result.Winnings.Where(w => w is WinningLine && ((WinningLine)w).Symbols.Any(s => s.Symbol.IsWild()) && w.Reward != null && w.Reward.Name == "Credits").ToList();
            if (wild.Count == 0)
            {
                return;
            }
            display.IsActiveInSpin = true;
            display.Multiplier = multipliers[spin.SpinOptions.Next(multipliers.Count)];
            foreach (Winning winning in wild)
            {
                winning.Multiplier *= display.Multiplier;
                winning.Reward.Count *= display.Multiplier;
            }
        }
    }
}
