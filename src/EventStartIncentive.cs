/*
 * Builds and fires a notification for the next game event's start, and keeps it as an incentive.
 * The parameterless Init reads the next event from the manager. With no event it returns itself
 * unchanged. Otherwise it uses forced ID 2004 and targets the start date, converted to UTC.
 */
using System;

public class EventStartIncentive : NotifIncentive
{
	public virtual Incentive Init()
	{
		GameEvent next = GameEventManager.Instance.NextEvent;
		return next != null ? Init(next, 2004, Util.ConvertToUTC(next.GetNextStartDate())) : this;
	}

	protected Incentive Init(GameEvent gameEvent, int forcedID, DateTime start)
	{
		ForcedNotifID = forcedID;
		CreationTime = DateTime.UtcNow;
		TargetTime = start;
		// The incentive expires exactly one day after the start time.
		ExpireTime = start + TimeSpan.FromDays(1);
		Notif = new Notif()
		{
			CreationTime = CreationTime,
			TargetTime = TargetTime,
			Title = gameEvent.StartNotifTitle,
			Subtitle = gameEvent.StartNotifSubtitle,
			TitleAndSub = gameEvent.StartNotifTitle + " " + gameEvent.StartNotifSubtitle,
			ForcedID = ForcedNotifID
		};
		Notif.Fire();
		return this;
	}

	public override Incentive DeepCopy()
	{
		EventStartIncentive copy = (EventStartIncentive)MemberwiseClone();
		// Copies the notification as well, because MemberwiseClone alone would leave both
		// incentives sharing one Notif.
		copy.Notif = Notif != null ? Notif.DeepCopy() : null;
		return copy;
	}
}
