using System.Linq;

namespace Engine
{
    // The machine's super symbols: with its chance, a spin lands a super symbol as one block of Size x Size cells at a place drawn in
    // the window. The block's cells show its symbol and the window pays what it shows; the reels draw the block from the spin's
    // SuperSymbolVisualBuff (its last turn is this spin).
    public class SuperSymbolFeature : ISlotFeature
    {
        public void OnSpin(SlotMachine machine, Spin spin, User user)
        {
            MachineSymbols window = spin.Result.MachineSymbols;
            foreach (SuperSymbol super in machine.Config.SuperSymbols)
            {
                Symbol symbol = machine.Config.Symbols.FirstOrDefault(s => s.Name == super.Symbol);
                if (symbol == null || super.Size > window.Count || super.Size > machine.Config.VisibleSymbolsPerReel || spin.SpinOptions.NextDouble() >= super.Chance)
                {
                    continue;
                }
                int x = spin.SpinOptions.Next(window.Count - super.Size + 1);
                int y = spin.SpinOptions.Next(machine.Config.VisibleSymbolsPerReel - super.Size + 1);
                for (int reel = x; reel < x + super.Size; reel++)
                {
                    for (int row = y; row < y + super.Size; row++)
                    {
                        window[reel][row] = symbol;
                    }
                }
                user.BuffManager.AddBuff(machine.Config.Name, machine.GetBetResourceName(), new SuperSymbolVisualBuff { SuperSymbol = symbol, X = x, Y = y, Size = super.Size });
                spin.Result.Winnings = machine.Evaluate(window, spin.BetAmount, user, spin.SpinOptions);
                return;
            }
        }
    }
}
