/// <summary>
/// Settings whose presence in the platform config turns the rewards feature on.
/// </summary>
public class MarqueeRewardsConfig
{
	public int ShowAtLevel;
	public long LinkReward;
}
