using System.Collections.Generic;

namespace Engine
{
	// One entry of a machine's "LockedReelsConfigs": TriggerCount or more TriggerSymbol on the window lock the reels that show it
	// for Turns respins, whose wins pay Multipliers[respin] (the last one on); "untillose" ends the feature on the first losing respin
	// and gives a winning one its turn back. SpinDelay (seconds, < 0: the machine's own) waits between respins.
	public class LockedReelsConfig
	{
		public string TriggerSymbol { get; set; }
		public int TriggerCount { get; set; } = 3;
		public int Turns { get; set; } = 3;
		public List<double> Multipliers { get; set; } = new List<double> { 1 };
		public string EndCondition { get; set; } = "turns";
		public float SpinDelay { get; set; } = -1;
		public bool BigWinEnabled { get; set; } = true;
	}
}
