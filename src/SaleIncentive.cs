public class SaleIncentive : NotifIncentive
{
}
