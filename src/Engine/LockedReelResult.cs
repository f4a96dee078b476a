using System.Collections.Generic;

namespace Engine
{
    // What the last spin did to the locked reels: the reels locked now, and whether the feature ended with it.
    public class LockedReelResult
    {
        public List<int> LockedReels { get; set; } = new List<int>();
        public bool OnSpinEnd { get; set; }
    }
}
