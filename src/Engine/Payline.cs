namespace Engine
{
    public class Payline
    {
        public int Index { get; set; }
        // Mask[reel][row]: the position the line passes on each reel.
        public MachineMask Mask { get; set; }
        public MachineMask DisabledMask { get; set; }
        // Lines that start on the same row share a bucket; the view offsets them by BucketIndex / MaxBucketIndex.
        public int BucketIndex { get; set; }
        public int MaxBucketIndex { get; set; }

        public int RowOnReel(int reel)
        {
            return Mask[reel].IndexOf(true);
        }
    }
}
