using System;

public class BetChangedEventArgs : EventArgs
{
}
