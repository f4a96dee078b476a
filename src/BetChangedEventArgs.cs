/*
 * Event data that carries a new bet value as a float.
 */
using System;

public class BetChangedEventArgs : EventArgs
{
	public float BetValue { get; set; }
}
