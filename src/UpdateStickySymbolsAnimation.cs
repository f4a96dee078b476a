/*
 * A mandatory slot animation that carries the sticky symbol buffs to update, starting with an
 * empty list.
 */
using System.Collections.Generic;
using Engine;

public class UpdateStickySymbolsAnimation : SlotAnimation
{
	public UpdateStickySymbolsAnimation()
	{
		Mandatory = true;
		Stickies = new List<StickySymbolBuff>();
	}

	public List<StickySymbolBuff> Stickies { get; set; }
}
