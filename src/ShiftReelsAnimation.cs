using System;
using System.Collections.Generic;

// Each reel shifts by its count of symbols, 0.2 s a symbol; delayed shifts start each moving reel 0.4 s after the previous one.
public class ShiftReelsAnimation : SlotAnimation
{
	public ShiftReelsAnimation()
	{
		Mandatory = true;
		Shifts = new List<int>();
	}

	public List<int> Shifts { get; set; }
	public bool DelayedShifts { get; set; }

	public override float Duration
	{
		get
		{
			float longest = 0f;
			float delay = 0f;
			foreach (int shift in Shifts)
			{
				if (shift != 0)
				{
					longest = Math.Max(longest, delay + 0.2f * Math.Abs(shift));
					delay += DelayedShifts ? 0.4f : 0f;
				}
			}
			return longest;
		}
	}
}
