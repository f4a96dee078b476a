public class DailyBonusConfig
{
}
