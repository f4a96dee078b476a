/// <summary>
/// An animation flagged Mandatory that sets a UI lock time of 1.
/// </summary>
public class BonusFragmentTradeAnimation : SlotAnimation
{
	public BonusFragmentTradeAnimation()
	{
		UILockTime = 1f;
		Mandatory = true;
	}
}
