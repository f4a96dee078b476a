public class RateAppConfig
{
}
