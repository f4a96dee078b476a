using System.Linq;

namespace Engine
{
    // Expanding wilds: the symbol that the config's "ExpandingWild" names fills the whole reel it lands on, and the window pays what it shows.
    public class ExpandingWildFeature : ISlotFeature
    {
        public void OnSpin(SlotMachine machine, Spin spin, User user)
        {
            MachineSymbols window = spin.Result.MachineSymbols;
            bool expanded = false;
            foreach (var reel in window)
            {
                Symbol wild = reel.FirstOrDefault(s => s.Name == machine.Config.ExpandingWild);
                if (wild != null && reel.Any(s => s != wild))
                {
                    for (int row = 0; row < reel.Count; row++)
                    {
                        reel[row] = wild;
                    }
                    expanded = true;
                }
            }
            if (expanded)
            {
                spin.Result.Winnings = machine.Evaluate(window, spin.BetAmount, user, spin.SpinOptions);
            }
        }
    }
}
