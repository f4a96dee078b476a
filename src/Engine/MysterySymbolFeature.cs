/*
 * Turns every landed mystery symbol into one substitute drawn evenly, records the reveal, then
 * re-evaluates the changed window for the spin's winnings.
 */
using System.Linq;

namespace Engine
{
    // Reveals the landed mystery symbols (see MysterySymbolConfig) and pays the window they show.
    public class MysterySymbolFeature : ISlotFeature
    {
        public void OnSpin(SlotMachine machine, Spin spin, User user)
        {
            SlotConfig config = machine.Config;
            // Only the first entry of MysterySymbolConfigs is read.
            MysterySymbolConfig mystery = config.MysterySymbolConfigs[0];
            MachineSymbols window = spin.Result.MachineSymbols;
            // With no substitutes or no mystery symbol in the window, the spin stays as it was.
            if (mystery.Substitutes.Count == 0 || !window.Any(reel => reel.Any(s => s.Name == mystery.SymbolName)))
            {
                return;
            }
            string name = mystery.Substitutes[spin.SpinOptions.Next(mystery.Substitutes.Count)];
            // A substitute that is not among the config's symbols becomes a new Standard symbol of
            // that name.
            Symbol revealed = config.Symbols.FirstOrDefault(s => s.Name == name) ?? new Symbol { Name = name, Type = "Standard" };
            foreach (var reel in window)
            {
                for (int row = 0; row < reel.Count; row++)
                {
                    if (reel[row].Name == mystery.SymbolName)
                    {
                        // Every mystery position receives the same Symbol object.
                        reel[row] = revealed;
                    }
                }
            }
            // ActualResults holds each reel's middle row; with 3 rows that is index 3 / 2 = 1.
            spin.Result.MysteryReveal = new MysteryReveal { RevealedSymbol = revealed, ActualResults = window.Select(reel => reel[reel.Count / 2]).ToList() };
            // Winnings are reassigned rather than appended, so anything added to them before this
            // feature runs is discarded.
            spin.Result.Winnings = machine.Evaluate(window, spin.BetAmount, user, spin.SpinOptions);
        }
    }
}
