namespace Engine
{
	// An effect on a machine that lasts a number of spins.
	public class Buff
	{
		public int TotalTurns { get; set; }
		public int TurnsRemaining { get; set; }
	}
}
