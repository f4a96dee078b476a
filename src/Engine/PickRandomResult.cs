namespace Engine
{
	// What one pick reveals: its asset, and what it is worth.
	public class PickRandomResult
	{
		public string Asset { get; set; }
		public double Multiplier { get; set; }
		public Resource Reward { get; set; }
	}
}
