using System.Collections.Generic;

namespace Engine
{
	// What the locked reels feature did on the last spin.
	public class LockedReelResult
	{
		// The spin locked the reels (the feature started).
		public bool OnTrigger { get; set; }
		// The spin was the feature's last respin.
		public bool OnSpinEnd { get; set; }
		public List<int> LockedReels { get; set; } = new List<int>();
	}
}
