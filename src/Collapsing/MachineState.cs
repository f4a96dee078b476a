using Engine;

namespace Collapsing
{
	// What the collapsing reel game plays with: the bet, as a resource and in credits.
	public class MachineState
	{
		public Resource BetResource { get; set; }
		public double CreditsBet { get; set; }
	}
}
