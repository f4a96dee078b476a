using System;
using System.Linq;
using Engine;

public class PromotionEventStartIncentive : EventStartIncentive
{
	public PromotionEventStartIncentive(PromotionEvent promotionEvent)
	{
		PromotionEventKey = promotionEvent.Key;
		Event = promotionEvent;
	}

	public string PromotionEventKey;

	private readonly PromotionEvent Event;

	public override Incentive Init()
	{
		return Init(Event, 2100 + PromotionEventKey.Aggregate(0, (h, c) => (h * 31 + c) % 100), Util.ConvertToUTC(Event.ScheduledStartDate));
	}
}
