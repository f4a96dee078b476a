using System.Collections.Generic;
using Engine;

public class AllWinningLinesAnimations : SlotAnimation
{
	public AllWinningLinesAnimations()
	{
		Duration = 2f;
		CanLoop = true;
		BigWin = BigWinType.Not;
		Lines = new List<WinningLine>();
		Scatters = new List<WinningScatter>();
	}

	public List<WinningLine> Lines { get; set; }
	public List<WinningScatter> Scatters { get; set; }
	public BigWinType BigWin { get; set; }
	// The credits the win board counts up to, and whether it counts them on top of what it shows.
	public double Reward { get; set; }
	public bool Deltas { get; set; }
	public string WinSound { get; set; }
}
