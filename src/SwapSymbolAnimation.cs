using System.Collections.Generic;
using Engine;

// Each target symbol is swapped 0.2 s after the previous one: a doober flies to it for 1.5 s, then it flashes.
public class SwapSymbolAnimation : SlotAnimation
{
	public SwapSymbolAnimation()
	{
		Mandatory = true;
		Targets = new List<SymbolWithPosition>();
	}

	public List<SymbolWithPosition> Targets { get; set; }

	public override float Duration
	{
		get { return Targets.Count == 0 ? 0f : (Targets.Count - 1) * 0.2f + 1.5f + 0.5f; }
	}
}
