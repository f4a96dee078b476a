public class EventStartIncentive : NotifIncentive
{
}
