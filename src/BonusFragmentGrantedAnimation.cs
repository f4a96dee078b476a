/// <summary>
/// An animation whose duration and UI lock time both equal the step time given.
/// </summary>
public class BonusFragmentGrantedAnimation : SlotAnimation
{
	public BonusFragmentGrantedAnimation(float stepTime)
	{
		Duration = stepTime;
		UILockTime = stepTime;
	}
}
