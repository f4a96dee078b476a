/*
 * Waits for clicks on a set number of distinct items. Process subscribes OnClick to each non-null
 * item, and each new click raises OnItemSelected. The click that reaches Selections completes the
 * operation, and OnSkippedOrCompleted then unsubscribes.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class WaitForSelectionOperation : MachineOperation
{
	private readonly List<tk2dUIItem> m_items;
	private readonly List<tk2dUIItem> m_selected = new List<tk2dUIItem>();

	public WaitForSelectionOperation(List<tk2dUIItem> items, int selections)
	{
		m_items = items ?? new List<tk2dUIItem>();
		Selections = selections;
		AutoComplete = false;
	}

	public event Action<tk2dUIItem> OnItemSelected;

	public int Selections { get; private set; }

	protected override IEnumerator Process()
	{
		// Zero selections or an empty item list complete at once, with no subscription.
		if (Selections <= 0 || m_items.Count == 0)
		{
			Complete();
			yield break;
		}
		foreach (tk2dUIItem item in m_items)
		{
			if (item != null)
			{
				item.OnClickUIItem += OnClick;
			}
		}
	}

	private void OnClick(tk2dUIItem item)
	{
		// Clicks after completion and repeat clicks on one item are ignored.
		if (IsDone || m_selected.Contains(item))
		{
			return;
		}
		m_selected.Add(item);
		if (OnItemSelected != null)
		{
			OnItemSelected(item);
		}
		if (m_selected.Count >= Selections)
		{
			Complete();
		}
	}

	protected override void OnSkippedOrCompleted()
	{
		foreach (tk2dUIItem item in m_items)
		{
			if (item != null)
			{
				item.OnClickUIItem -= OnClick;
			}
		}
	}
}
