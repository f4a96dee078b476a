public class SweepstakesIncentive : NotifIncentive
{
}
