using System;
using System.Linq;
using Engine;

public class PromotionEventStartIncentive : EventStartIncentive
{
	public PromotionEventStartIncentive()
	{
	}

	public PromotionEventStartIncentive(PromotionEvent promotionEvent)
	{
		PromotionEventKey = promotionEvent.Key;
		Event = promotionEvent;
	}

	public string PromotionEventKey;

	private PromotionEvent m_event;

	private PromotionEvent Event
	{
		get { return m_event ?? GameEventManager.Instance.PromotionEvents.FirstOrDefault(e => e.Key == PromotionEventKey); }
		set { m_event = value; }
	}

	// A queue with no start time leaves the event's start at DateTime.MinValue: the event starts when its queue reaches it, which
	// is no time to announce, so the incentive targets its creation (a past target schedules no notification).
	public override Incentive Init()
	{
		DateTime start = Event.ScheduledStartDate == DateTime.MinValue ? DateTime.UtcNow : Util.ConvertToUTC(Event.ScheduledStartDate);
		return Init(Event, 2100 + PromotionEventKey.Aggregate(0, (h, c) => (h * 31 + c) % 100), start);
	}
}
