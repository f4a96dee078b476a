using System;

public class SpinCompleteEventArgs : EventArgs
{
}
