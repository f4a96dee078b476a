/*
 * A SlotAnimation with CanLoop on and a settable WinningScatter.
 */
using Engine;

public class WinningScatterAnimation : SlotAnimation
{
	public WinningScatterAnimation()
	{
		CanLoop = true;
	}

	public WinningScatter Scatter { get; set; }
}
