public class MarqueeRewardsAccount
{
}
