/*
 * Event data carrying only the index of the touched reel.
 */
using System;

public class ReelTouchedEventArgs : EventArgs
{
	public int ReelIndex { get; set; }
}
