public class JackpotVisualConfig
{
	// Seconds the won jackpot takes to drain into the credits.
	public int JackpotDrainTime { get; set; }
}
