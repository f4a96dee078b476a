/*
 * Event arguments carrying the tab that was selected.
 */
using System;

public class TabEventArgs : EventArgs
{
	public Tab Tab { get; private set; }

	public TabEventArgs(Tab tab)
	{
		Tab = tab;
	}
}
