public class ConfiguredIncentive : NotifIncentive
{
}
