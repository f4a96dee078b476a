/*
 * An EventArgs with no data; raising the event alone informs.
 */
using System;

public class SlotSelectEventArgs : EventArgs
{
}
