using System;

public class ReelTouchedEventArgs : EventArgs
{
}
