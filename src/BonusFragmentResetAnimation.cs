/// <summary>
/// An animation flagged Mandatory that has no data of its own.
/// </summary>
public class BonusFragmentResetAnimation : SlotAnimation
{
	public BonusFragmentResetAnimation()
	{
		Mandatory = true;
	}
}
