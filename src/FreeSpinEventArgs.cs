using System;

public class FreeSpinEventArgs : EventArgs
{
	public FreeSpinEventArgs(string tradeSource)
	{
		TradeSource = tradeSource;
	}

	// The reward type traded for the free spins, or null when symbols granted them.
	public string TradeSource { get; private set; }
}
