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

	public override Incentive Init()
	{
		return Init(Event, 2100 + PromotionEventKey.Aggregate(0, (h, c) => (h * 31 + c) % 100), Util.ConvertToUTC(Event.ScheduledStartDate));
	}
}
