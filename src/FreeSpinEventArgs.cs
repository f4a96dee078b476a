using System;

public class FreeSpinEventArgs : EventArgs
{
}
