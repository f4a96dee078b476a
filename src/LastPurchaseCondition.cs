/*
 * Holds when the user's last purchase lies between MinDays and MaxDays whole days ago, both bounds
 * included.
 */
using System;
using Engine;

public class LastPurchaseCondition : Condition
{
	public const string ConfigKey = "LastPurchase";

	public LastPurchaseCondition(int minDays, int maxDays)
	{
		MinDays = minDays;
		// A maximum below 1 means there is no upper bound.
		MaxDays = maxDays < 1 ? int.MaxValue : maxDays;
	}

	public int MinDays { get; private set; }

	public int MaxDays { get; private set; }

	public override bool IsValid()
	{
		User user = UserManager.Instance.User;
		if (user.Stats == null || !user.Stats.LastPurchase.HasValue)
		{
			return false;
		}
		// Whole days, rounded down: 2.9 days counts as 2. A user with no stats or no purchase
		// fails the condition.
		double days = Math.Floor((DateTime.UtcNow - user.Stats.LastPurchase.Value).TotalDays);
		return days >= MinDays && days <= MaxDays;
	}
}
