/*
 * Group of tabs where clicking one selects it, deselects the rest and raises TabClick.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TabSet : MonoBehaviour
{
	public List<Tab> Tabs = new List<Tab>();

	public event EventHandler<TabEventArgs> TabClick;

	private void Awake()
	{
		foreach (Tab tab in Tabs)
		{
			tk2dUIItem item = tab.GetComponent<tk2dUIItem>();
			if (item != null)
			{
				// Copied on each iteration so that each click handler selects its own tab.
				Tab clicked = tab;
				item.OnClick += () => Select(clicked);
			}
		}
	}

	public void Select(Tab tab)
	{
		foreach (Tab t in Tabs)
		{
			t.SetSelected(t == tab);
		}
		if (TabClick != null)
		{
			TabClick(this, new TabEventArgs(tab));
		}
	}
}
