namespace Engine
{
    // The multi-scatter jackpot a spin won: how many scatters it showed and what they paid.
    public class MultiScatterJackpotResult
    {
        public int MatchCount { get; set; }
        public Resource Reward { get; set; }
    }
}
