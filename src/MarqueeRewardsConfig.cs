public class MarqueeRewardsConfig
{
}
