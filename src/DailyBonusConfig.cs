/// <summary>
/// A config holder with a single integer StreakMultiplier setting.
/// </summary>
public class DailyBonusConfig
{
	public int StreakMultiplier { get; set; }
}
