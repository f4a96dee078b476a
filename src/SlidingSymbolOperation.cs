/*
 * Shifts each reel by its entry in the list and, with AutoComplete off, completes only once every
 * shifted reel has called OnReelShifted. Reels with a zero shift, or past the end of the shorter
 * list, are left alone, and with nothing to shift it completes at once.
 */
using System.Collections;
using System.Collections.Generic;

public class SlidingSymbolOperation : MachineViewOperation
{
	private readonly List<int> m_shifts;
	private int m_sliding;

	public SlidingSymbolOperation(SimpleMachineView view, List<int> shifts)
		: base(view)
	{
		m_shifts = shifts;
		AutoComplete = false;
	}

	protected override IEnumerator Process()
	{
		for (int i = 0; i < m_shifts.Count && i < View.Reels.Count; i++)
		{
			if (m_shifts[i] != 0)
			{
				m_sliding++;
				View.Reels[i].Shift(m_shifts[i], i, View, 0.2f, 0.1f, OnReelShifted);
			}
		}
		if (m_sliding == 0)
		{
			Complete();
		}
		yield break;
	}

	private void OnReelShifted()
	{
		m_sliding--;
		if (m_sliding <= 0)
		{
			Complete();
		}
	}
}
