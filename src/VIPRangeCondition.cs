/// <summary>
/// True when the user's calculated VIP tier lies between Lower and Upper inclusive; a range of 2 to
/// 4 passes tiers 2, 3 and 4.
/// </summary>
public class VIPRangeCondition : Condition
{
	public const string ConfigKey = "VIPRange";

	public VIPRangeCondition(int lower, int upper)
	{
		Lower = lower;
		Upper = upper;
	}

	public int Lower { get; private set; }

	public int Upper { get; private set; }

	public override bool IsValid()
	{
		int tier = UserManager.Instance.User.CalculateVIPTier();
		return tier >= Lower && tier <= Upper;
	}
}
