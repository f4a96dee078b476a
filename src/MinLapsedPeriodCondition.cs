/*
 * Passes when at least Days days have gone by since the user last played.
 */
using System;
using Engine;

public class MinLapsedPeriodCondition : Condition
{
	public const string ConfigKey = "MinLapsedPeriod";

	public MinLapsedPeriodCondition(int days)
	{
		Days = days;
	}

	public int Days { get; private set; }

	public override bool IsValid()
	{
		User user = UserManager.Instance.User;
		if (user.Stats == null || !user.Stats.LastPlayed.HasValue)
		{
			// A user with no stats or no last-played time never passes. With Days set to 3, a gap
			// of 2.5 days fails.
			return false;
		}
		return (DateTime.UtcNow - user.Stats.LastPlayed.Value).TotalDays >= Days;
	}
}
