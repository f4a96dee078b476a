/*
 * A notification incentive built from a NotificationConfig. Init sets its times, builds and fires
 * its notification and copies the reward, returning itself so it can be chained after
 * construction. DeepCopy clones every field and copies the reward and notification as well.
 */
using System;
using System.Collections.Generic;

public class ConfiguredIncentive : NotifIncentive
{
	public string Name;

	public Incentive Init(NotificationConfig config)
	{
		Name = config.Name;
		ForcedNotifID = config.ForcedID;
		CreationTime = DateTime.UtcNow;
		// The target is the creation time plus the config's Delay, adjusted by
		// Util.EnsureGoodTiming.
		TargetTime = Util.EnsureGoodTiming(CreationTime + config.Delay);
		// A zero or negative Expiration means the incentive never expires; otherwise it runs for
		// Expiration past the target, e.g. a target of 12:00 with 2 hours expires at 14:00.
		ExpireTime = config.Expiration > TimeSpan.Zero ? TargetTime + config.Expiration : DateTime.MaxValue;
		Notif = new Notif()
		{
			CreationTime = CreationTime,
			TargetTime = TargetTime,
			Title = config.Title,
			Subtitle = config.Subtitle,
			TitleAndSub = (config.Title + " " + config.Subtitle).Trim(),
			ForcedID = ForcedNotifID
		};
		Reward = config.Reward.DeepCopy();
		Notif.Fire();
		return this;
	}

	public override Incentive DeepCopy()
	{
		return new ConfiguredIncentive
		{
			Name = Name,
			ForcedNotifID = ForcedNotifID,
			Collected = Collected,
			Reward = Reward != null ? Reward.DeepCopy() : null,
			CreationTime = CreationTime,
			TargetTime = TargetTime,
			ExpireTime = ExpireTime,
			Notif = Notif.DeepCopy()
		};
	}
}
