public class PromotionEventStartIncentive : EventStartIncentive
{
}
