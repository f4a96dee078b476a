/*
 * Data for one VIP tier; CalculateVIPTier compares the user's VIP points with PointRequirement.
 */
using UnityEngine;

public class VIPTier
{
	public string Name { get; set; }
	public float CreditBonusPercent { get; set; }
	public float DailyBonusPercent { get; set; }
	public int PointRequirement { get; set; }
	public Color TierColor { get; set; }
}
