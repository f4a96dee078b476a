/*
 * Rewards account state: player id, level as text, tier point and comps balances, and effective
 * and expiration dates.
 */
using System;

namespace Talvirio.Api.Responses
{
	public class MarqueeRewardsResponse : ITalvirioResponse
	{
		public string PlayerId { get; set; }
		public string Level { get; set; }
		public long TierPointsBalance { get; set; }
		public long CompsBalance { get; set; }
		public DateTime EffectiveDate { get; set; }
		public DateTime ExpirationDate { get; set; }
	}
}
