/*
 * Notification incentive for a sweepstakes that is ending. It is built from the event, and Init
 * then targets a notification one day before the end, adjusted by Util.EnsureGoodTiming, and fires
 * it.
 */
using System;

public class SweepstakesIncentive : NotifIncentive
{
	public string SweepstakesKey;
	public string Title;
	public string Subtitle;
	public DateTime EndDate;

	public SweepstakesIncentive()
	{
	}

	public SweepstakesIncentive(SweepstakesEvent sweepstakes)
	{
		SweepstakesKey = sweepstakes.Key;
		Title = sweepstakes.NotifTitle;
		Subtitle = sweepstakes.NotifSubtitle;
		EndDate = Util.ConvertToUTC(sweepstakes.EndDate);
	}

	public Incentive Init()
	{
		ForcedNotifID = 2200;
		CreationTime = DateTime.UtcNow;
		TargetTime = Util.EnsureGoodTiming(EndDate - TimeSpan.FromDays(1));
		ExpireTime = EndDate;
		// TitleAndSub is trimmed so that an empty title or subtitle leaves no stray space.
		Notif = new Notif()
		{
			CreationTime = CreationTime,
			TargetTime = TargetTime,
			Title = Title,
			Subtitle = Subtitle,
			TitleAndSub = (Title + " " + Subtitle).Trim(),
			ForcedID = ForcedNotifID
		};
		Notif.Fire();
		return this;
	}

	public override Incentive DeepCopy()
	{
		// MemberwiseClone shares Notif, so the copy's Notif is replaced with its own deep copy.
		SweepstakesIncentive copy = (SweepstakesIncentive)MemberwiseClone();
		copy.Notif = Notif != null ? Notif.DeepCopy() : null;
		return copy;
	}
}
