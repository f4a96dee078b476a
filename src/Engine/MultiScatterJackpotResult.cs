namespace Engine
{
	public class MultiScatterJackpotResult
	{
		// The jackpot's count of scatter symbols (one of the config's MatchCounts).
		public int MatchCount { get; set; }
		public Resource Reward { get; set; }
	}
}
