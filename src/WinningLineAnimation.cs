/*
 * A SlotAnimation with CanLoop on and a settable WinningLine.
 */
using Engine;

public class WinningLineAnimation : SlotAnimation
{
	public WinningLineAnimation()
	{
		CanLoop = true;
	}

	public WinningLine Line { get; set; }
}
