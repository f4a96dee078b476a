namespace Engine
{
    // A reel held for the next spins: its symbols stay as they were when it locked.
    public class LockedReelBuff : Buff
    {
        public int ReelIndex { get; set; }
        // The strip index on its top row while it is held (SlotMachine).
        public int Stop { get; set; }
    }
}
