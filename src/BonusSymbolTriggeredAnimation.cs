using Engine;

// The symbols that triggered the bonus animate on a dimmed board.
public class BonusSymbolTriggeredAnimation : SlotAnimation
{
	public BonusSymbolTriggeredAnimation()
	{
		Duration = 2f;
		UILockTime = 2f;
		BlockSecondaryUI = true;
		Mandatory = true;
	}

	public Symbol Symbol { get; set; }
}
