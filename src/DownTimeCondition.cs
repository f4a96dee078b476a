/*
 * A condition that holds once Hours have passed since an event. The event is either a dated user
 * key or the completion of the challenge whose key matches DownTimeKey.
 */
using System;
using System.Collections.Generic;
using Engine;
using Wellezo.Economy;

public class DownTimeCondition : Condition
{
	public enum DownTimeType
	{
		Challenge,
		Event
	}

	public DownTimeCondition(double hours, string key, bool useLocalTime = true, DownTimeType downTimeType = DownTimeType.Challenge)
	{
		Hours = hours;
		DownTimeKey = key;
		UseLocalTime = useLocalTime;
		DTType = downTimeType;
	}

	public string DownTimeKey { get; set; }

	public double Hours { get; set; }

	public bool UseLocalTime { get; set; }

	public DownTimeType DTType { get; set; }

	public override bool IsValid()
	{
		// DateTime comparison ignores Kind, so UseLocalTime must match how the stored time was
		// saved.
		DateTime now = UseLocalTime ? DateTime.Now : DateTime.UtcNow;
		User user = UserManager.Instance.User;
		if (DTType == DownTimeType.Event)
		{
			DateTime? last = user.GetDate(DownTimeKey);
			// No stored date means the condition already holds; e.g. a date of 10:00 with Hours 6
			// holds from 16:00.
			return !last.HasValue || now >= last.Value.AddHours(Hours);
		}
		foreach (Challenge c in ChallengeManager.Instance.GetChallengesUnfiltered())
		{
			if (c.Key != DownTimeKey)
			{
				continue;
			}
			ChallengeData data = ChallengeManager.Instance.FetchOrCreateUserData(user, c);
			// Only the first matching challenge is checked, and an uncompleted one holds; an
			// unknown key falls through to true.
			return !data.Completed || now >= data.CompletedTime.AddHours(Hours);
		}
		return true;
	}
}
