/*
 * A mandatory slot animation that holds a list of sticky symbol buffs, empty at first.
 */
using System.Collections.Generic;
using Engine;

public class LockStickySymbolsAnimation : SlotAnimation
{
	public LockStickySymbolsAnimation()
	{
		Mandatory = true;
		Stickies = new List<StickySymbolBuff>();
	}

	public List<StickySymbolBuff> Stickies { get; set; }
}
