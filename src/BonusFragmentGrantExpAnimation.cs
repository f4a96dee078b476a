/// <summary>
/// Animation data: an XP count, the bet it came from, and a flag for the XP bar.
/// </summary>
public class BonusFragmentGrantExpAnimation : SlotAnimation
{
	public double Count { get; set; }
	public double FromBetAmount { get; set; }
	public bool TriggerExpBar { get; set; }
}
