/*
 * A slot animation that waits for completion and carries a high roller configuration.
 */
using Engine;

public class ShowHighRollerUnlockAnimation : SlotAnimation
{
	public ShowHighRollerUnlockAnimation()
	{
		WaitForCompletion();
	}

	public HighRollerConfig Config { get; set; }
}
