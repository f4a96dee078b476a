using System.Collections.Generic;

namespace Engine
{
	// A reel held for the next spins: its symbols stay as they were when it locked.
	public class LockedReelBuff : Buff
	{
		public int ReelIndex { get; set; }
		public List<Symbol> Symbols { get; set; } = new List<Symbol>();
	}
}
