using System.Collections.Generic;
using System.Linq;

namespace Engine
{
    // Chains over the reels' cells: a win through a chained cell breaks one of its chains.
    public class BreakingChainsSlotFeature
    {
        public BreakingChainsSlotFeature(ChainLayout layout)
        {
            ChainState = layout;
        }

        public ChainLayout ChainState { get; set; }

        // Breaks a chain on each of the winning cells that still has one, and adds what broke to the spin.
        public ChainsDisplayMechanic BreakChains(SpinResult result, IEnumerable<Point2> winningCells)
        {
            ChainsDisplayMechanic display = new ChainsDisplayMechanic();
            foreach (Point2 cell in winningCells.GroupBy(c => c.x * 1000 + c.y).Select(g => g.First()))
            {
                if (cell.x < ChainState.Width && cell.y < ChainState.Height && ChainState.Grid[cell.x][cell.y] > 0)
                {
                    ChainState.Grid[cell.x][cell.y]--;
                    display.ChainsToBreak.Add(cell);
                }
            }
            result.DisplayMechanics.Add(display);
            return display;
        }
    }
}
