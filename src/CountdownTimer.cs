/*
 * Counts down to an end time kept in UTC and writes the time left to an optional text mesh.
 * UpdateTimer is called by its owner and reports when the time has run out.
 */
using System;
using UnityEngine;

public class CountdownTimer : MonoBehaviour
{
	public tk2dTextMesh Text;

	/// <summary>
	/// Until SetEnd is called, the end is the creation time, so the timer reads zero at once.
	/// </summary>
	protected DateTime m_end = DateTime.UtcNow;

	public void SetEnd(DateTime end)
	{
		// Local times are converted so they can be subtracted from UtcNow; Utc and Unspecified
		// values are kept as given.
		m_end = end.Kind == DateTimeKind.Local ? end.ToUniversalTime() : end;
	}

	public TimeSpan GetTimeRemaining()
	{
		TimeSpan remaining = m_end - DateTime.UtcNow;
		return remaining < TimeSpan.Zero ? TimeSpan.Zero : remaining;
	}

	public bool UpdateTimer()
	{
		TimeSpan remaining = GetTimeRemaining();
		if (Text != null)
		{
			// E.g. 1 h 5 min 3 s shows as 1:05:03, and 4 min 7 s as 04:07.
			Text.text = remaining.TotalHours >= 1
				? string.Format("{0}:{1:00}:{2:00}", (int)remaining.TotalHours, remaining.Minutes, remaining.Seconds)
				: string.Format("{0:00}:{1:00}", remaining.Minutes, remaining.Seconds);
		}
		return remaining == TimeSpan.Zero;
	}
}
