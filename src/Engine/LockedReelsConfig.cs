using System.Collections.Generic;

namespace Engine
{
    // Locked reels (SlotConfig "LockedReelsConfigs"): a reel showing the trigger symbol locks for Turns spins; each locked spin raises the
    // win multiplier along Multipliers. EndCondition "untillose": the feature ends on a spin without a win. SpinDelay: seconds shown (-1: default).
    public class LockedReelsConfig
    {
        public string TriggerSymbol { get; set; }
        public int Turns { get; set; } = 3;
        public List<int> Multipliers { get; set; } = new List<int> { 1 };
        public string EndCondition { get; set; }
        public bool BigWinEnabled { get; set; }
        public float SpinDelay { get; set; } = -1f;
    }
}
