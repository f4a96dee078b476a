/*
 * A callback paired with a time value and a validity flag that starts true.
 */
using System;

public class TimerEntry
{
	public TimerEntry()
	{
		Valid = true;
	}

	public Action Callback { get; set; }
	public float Time { get; set; }
	public bool Valid { get; set; }
}
