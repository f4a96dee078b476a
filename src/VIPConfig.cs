/// <summary>
/// VIP settings: points earned per dollar, a credits-per-dollar rate, and the list of tiers.
/// </summary>
public class VIPConfig
{
	public int PointsEarnedPerDollar { get; set; }
	public float GrandFatherCreditsPerDollar { get; set; }
	public VIPTier[] Tiers { get; set; }
}
