using Engine;

// A resource that a symbol on the reels grants: a doober with its sprite flies from the symbol.
public class ResouceGrantAnimation : SlotAnimation
{
	public ResouceGrantAnimation()
	{
		Duration = 0.25f;
		UILockTime = 0.25f;
	}

	public Resource Resource { get; set; }
	public int ReelIndex { get; set; }
	public int ReelPos { get; set; }
}
