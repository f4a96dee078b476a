/*
 * Builds a notification incentive timed for the earliest future moment at which a sale that has
 * been started becomes available again, and fires its notification at once. When no sale
 * qualifies, the times stay at DateTime.MinValue.
 */
using System;
using System.Collections.Generic;

public class SaleIncentive : NotifIncentive
{
	public Incentive Init()
	{
		ForcedNotifID = 2003;
		CreationTime = DateTime.UtcNow;
		TargetTime = DateTime.MinValue;
		Dictionary<string, DateTime> timestamps = UserManager.Instance.User.SaleTimestamps;
		foreach (Sale sale in SaleManager.Instance.Sales)
		{
			DateTime start;
			// Sales with no cooldown, or with no recorded start, can't schedule a return.
			if (sale.Cooldown.TotalSeconds <= 0 || !timestamps.TryGetValue(sale.Key, out start))
			{
				continue;
			}
			// Example: started 10:00 with a 2 h duration and a 6 h cooldown gives 18:00.
			DateTime next = start + sale.Duration + sale.Cooldown;
			// Only future times count, and the earliest of them is kept.
			if (next > CreationTime && (TargetTime == DateTime.MinValue || next < TargetTime))
			{
				TargetTime = next;
			}
		}
		// Expires one day after the target, or stays MinValue when nothing was found.
		ExpireTime = TargetTime == DateTime.MinValue ? DateTime.MinValue : TargetTime + TimeSpan.FromDays(1);
		Notif = new Notif()
		{
			CreationTime = CreationTime,
			TargetTime = TargetTime,
			Title = GameStrings.SaleIncentiveTitle,
			Subtitle = GameStrings.SaleIncentiveSubtitle,
			TitleAndSub = GameStrings.SaleIncentiveTitleAndSub,
			ForcedID = ForcedNotifID
		};
		Notif.Fire();
		return this;
	}

	public override Incentive DeepCopy()
	{
		return new SaleIncentive
		{
			Collected = Collected,
			CreationTime = CreationTime,
			TargetTime = TargetTime,
			ExpireTime = ExpireTime,
			Notif = Notif.DeepCopy()
		};
	}
}
