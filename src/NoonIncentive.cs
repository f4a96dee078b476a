/*
 * A credit reward tied to a notification at the next local noon, which expires one day after that
 * noon. DeepCopy copies its fields, and copies Reward and Notif through their own DeepCopy.
 */
using System;
using System.Collections.Generic;
using Engine;

public class NoonIncentive : NotifIncentive
{
	public Incentive Init(float rewardAmount)
	{
		ForcedNotifID = 2002;
		CreationTime = DateTime.UtcNow;
		DateTime local = Util.ConvertToLocal(CreationTime);
		DateTime noon = local.Date.AddHours(12);
		// At or after noon local time, the target moves to the next day: an incentive created at
		// 13:00 targets tomorrow's noon, and one created at 11:00 targets today's.
		if (local >= noon)
		{
			noon = noon.AddDays(1);
		}
		TargetTime = Util.ConvertToUTC(noon);
		ExpireTime = TargetTime + TimeSpan.FromDays(1);
		Notif = new Notif()
		{
			CreationTime = CreationTime,
			TargetTime = TargetTime,
			Title = GameStrings.NoonIncentiveTitle,
			Subtitle = GameStrings.NoonIncentiveSubtitle,
			TitleAndSub = GameStrings.NoonIncentiveTitleAndSub,
			ForcedID = ForcedNotifID
		};
		Reward = new List<Resource>()
		{
			new Resource() { Name = "Credits", Count = rewardAmount }
		};
		Notif.Fire();
		return this;
	}

	public override Incentive DeepCopy()
	{
		return new NoonIncentive
		{
			Collected = Collected,
			Reward = Reward != null ? Reward.DeepCopy() : null,
			CreationTime = CreationTime,
			TargetTime = TargetTime,
			ExpireTime = ExpireTime,
			Notif = Notif.DeepCopy()
		};
	}
}
