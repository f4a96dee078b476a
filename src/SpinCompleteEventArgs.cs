/*
 * Event data naming, by index, the reel whose spin finished.
 */
using System;

public class SpinCompleteEventArgs : EventArgs
{
	public int ReelIndex { get; set; }
}
