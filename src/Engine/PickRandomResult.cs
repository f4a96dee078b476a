namespace Engine
{
    // A pick's outcome: its asset, what it pays (times the bet) and how often it is drawn.
    public class PickRandomResult
    {
        public string Asset { get; set; }
        public double Multiplier { get; set; }
        public double Weight { get; set; } = 1;
    }
}
