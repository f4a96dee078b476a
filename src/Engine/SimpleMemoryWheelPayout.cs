namespace Engine
{
    // A memory wheel slice: its bet multiplier, and its colours ("r:g:b:a", 0-255).
    public class SimpleMemoryWheelPayout : SpinningWheelSlice
    {
        public double BetMultiplier { get; set; }
        public string WedgeColor { get; set; }
    }
}
