// One step of the animations a spin's result plays in the machine view: the view displays it, and
// the state that plays the list moves on after Duration seconds, or, when Duration is negative, once
// the view raises its animation complete (a dialog that the player closes).
public class SlotAnimation
{
	private float m_duration = 1f;

	public virtual float Duration
	{
		get { return m_duration; }
		set { m_duration = value; }
	}

	// Seconds the spin button stays locked while this plays.
	public float UILockTime { get; set; }

	public bool BlockSecondaryUI { get; set; }

	// Played again after the others while any of them has not run yet.
	public bool CanLoop { get; set; }

	// Still displayed when the player clears the animations.
	public bool Mandatory { get; set; }

	public string Notif { get; set; }

	public bool RanOnce { get; set; }

	protected void WaitForCompletion()
	{
		Duration = -1f;
		UILockTime = 0f;
		BlockSecondaryUI = true;
		Mandatory = true;
	}
}
