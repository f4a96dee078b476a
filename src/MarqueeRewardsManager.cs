public class MarqueeRewardsManager
{
}
