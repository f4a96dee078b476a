/*
 * A slot animation that waits for completion and carries a level and an optional new bet.
 */
using Engine;

public class ShowLevelUpDialogAnimation : SlotAnimation
{
	public ShowLevelUpDialogAnimation()
	{
		WaitForCompletion();
	}

	public Level Level { get; set; }
	public bool HasNewBet { get; set; }
	public double NewBet { get; set; }
}
