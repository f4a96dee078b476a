using Engine;

// Experience granted by a symbol on the reels: doobers fly from its position to the level bar.
public class ExpGrantAnimation : SlotAnimation
{
	public double Count { get; set; }
	public double FromBetAmount { get; set; }
	// The last grant of the spin moves the level bar.
	public bool TriggerExpBar { get; set; }
	// The granting symbol and its reel position.
	public (Symbol Symbol, Point2 Pos) Item { get; set; }
}
