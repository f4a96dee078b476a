namespace Engine
{
    public class Winning
    {
        public Payout Payout { get; set; }
        public double Multiplier { get; set; } = 1;
        // What the win granted: the payout scaled by the bet and multiplier.
        public Resource Reward { get; set; }
    }
}
