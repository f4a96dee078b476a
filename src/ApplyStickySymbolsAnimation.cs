/*
 * An animation step flagged Mandatory, carrying sticky symbol buffs, starting empty.
 */
using System.Collections.Generic;
using Engine;

public class ApplyStickySymbolsAnimation : SlotAnimation
{
	public ApplyStickySymbolsAnimation()
	{
		Mandatory = true;
		Stickies = new List<StickySymbolBuff>();
	}

	public List<StickySymbolBuff> Stickies { get; set; }
}
