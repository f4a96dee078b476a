/*
 * A linked rewards account, stored as JSON by MarqueeRewardsManager.
 */
using System;

public class MarqueeRewardsAccount
{
	public string PlayerId;
	public string Level;
	public long PointsBalance;
	public long CompsBalance;
	public DateTime EffectiveDate;
	public DateTime ExpirationDate;
}
