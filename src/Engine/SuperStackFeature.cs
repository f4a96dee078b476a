using System.Linq;

namespace Engine
{
    // The reels' SuperStack symbols: on each spin all of them show one symbol drawn from the config's first MechanicWeights list,
    // and the window pays what it shows.
    public class SuperStackFeature : ISlotFeature
    {
        public const string StackName = "SuperStack";

        public void OnSpin(SlotMachine machine, Spin spin, User user)
        {
            WeightedReelLayout weights = machine.Config.MechanicWeights[0];
            double pick = spin.SpinOptions.NextDouble() * weights.Sum(w => w.Weight);
            Symbol stacked = (weights.FirstOrDefault(w => (pick -= w.Weight) < 0) ?? weights.Last()).Symbol;
            MachineSymbols window = spin.Result.MachineSymbols;
            for (int reel = 0; reel < window.Count; reel++)
            {
                if (!window[reel].Any(s => s.Name == StackName))
                {
                    continue;
                }
                window[reel] = window[reel].Select(s => s.Name == StackName ? stacked : s).ToList();
                user.BuffManager.AddBuff(machine.Config.Name, machine.GetBetResourceName(), new SuperStackVisualBuff { ReelIndex = reel, StackedSymbol = stacked });
            }
            spin.Result.DisplayMechanics.Add(new SuperStackDisplayMechanic { Symbol = stacked });
            spin.Result.Winnings = machine.Evaluate(window, spin.BetAmount, user, spin.SpinOptions);
        }
    }
}
