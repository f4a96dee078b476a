namespace Engine
{
	// A reel held at its stop (the strip index on its top row) while the other reels respin.
	public class LockedReelBuff : Buff
	{
		public int ReelIndex { get; set; }
		public int Stop { get; set; }
	}
}
