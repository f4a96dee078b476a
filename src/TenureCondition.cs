/*
 * Passes while the current user's whole days since install fall within an inclusive day range.
 */
using System;
using Engine;

public class TenureCondition : Condition
{
	public const string ConfigKey = "Tenure";

	public TenureCondition(int minDays, int maxDays)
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
		// With no stats or no install date, days is 0, so the condition holds only when MinDays is
		// 0 or less. An install 3.7 days ago counts as 3.
		double days = user.Stats != null && user.Stats.InstallDate.HasValue ? Math.Floor((DateTime.UtcNow - user.Stats.InstallDate.Value).TotalDays) : 0;
		return days >= MinDays && days <= MaxDays;
	}
}
