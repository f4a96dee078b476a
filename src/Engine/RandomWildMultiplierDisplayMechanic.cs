namespace Engine
{
    // Whether the random wild multiplier played on this spin, and the multiplier it gave the wins.
    public class RandomWildMultiplierDisplayMechanic : DisplayMechanic
    {
        public bool IsActiveInSpin { get; set; }
        public int Multiplier { get; set; } = 1;
    }
}
