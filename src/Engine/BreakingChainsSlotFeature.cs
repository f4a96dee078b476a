using System.Collections.Generic;
using System.Linq;

namespace Engine
{
	// Chains lie over the window's cells; each winning symbol on a chained cell breaks one of its chains. Once every chain is
	// broken, the next spin lays the starting chains again.
	public class BreakingChainsSlotFeature : ISlotFeature
	{
		private readonly ChainLayout m_start;

		public BreakingChainsSlotFeature(ChainLayout start)
		{
			m_start = start;
			ChainState = start.DeepCopy();
		}

		public ChainLayout ChainState { get; private set; }

		public void OnSpin(SlotMachine machine, Spin spin, User user)
		{
			if (ChainState.Grid.All(r => r.All(c => c <= 0)))
			{
				ChainState = m_start.DeepCopy();
			}
			ChainsDisplayMechanic display = new ChainsDisplayMechanic();
			IEnumerable<SymbolWithPosition> winners = spin.Result.Winnings.SelectMany(w => w is WinningLine ? ((WinningLine)w).GetWinningPaylineSymbols(true) : w is WinningScatter ? ((WinningScatter)w).Symbols : new List<SymbolWithPosition>());
			foreach (SymbolWithPosition cell in winners.GroupBy(s => s.x * 1000 + s.y).Select(g => g.First()))
			{
				if (cell.x < ChainState.Width && cell.y < ChainState.Grid[cell.x].Count && ChainState.Grid[cell.x][cell.y] > 0)
				{
					ChainState.Grid[cell.x][cell.y]--;
					display.ChainsToBreak.Add(new Point2 { x = cell.x, y = cell.y });
				}
			}
			spin.Result.DisplayMechanics.Add(display);
		}
	}
}
