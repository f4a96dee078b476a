/*
 * A two-second mandatory animation that locks the UI, blocks secondary UI and carries a list of
 * symbols.
 */
using System.Collections.Generic;
using Engine;

public class BonusSymbolSetTriggeredAnimation : SlotAnimation
{
	public BonusSymbolSetTriggeredAnimation()
	{
		Duration = 2f;
		UILockTime = 2f;
		BlockSecondaryUI = true;
		Mandatory = true;
		SetSymbols = new List<Symbol>();
	}

	public List<Symbol> SetSymbols { get; set; }
}
