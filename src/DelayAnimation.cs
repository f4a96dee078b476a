/// <summary>
/// A slot animation that only waits for its duration and may lock the UI for all of it.
/// </summary>
public class DelayAnimation : SlotAnimation
{
	public DelayAnimation(float duration, bool lockUI)
	{
		Duration = duration;
		UILockTime = lockUI ? duration : 0f;
	}
}
