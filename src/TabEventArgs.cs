using System;

public class TabEventArgs : EventArgs
{
}
