public class NoonIncentive : NotifIncentive
{
}
