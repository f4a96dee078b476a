/// <summary>
/// True only when the user's calculated VIP tier equals Tier exactly, so Tier 3 passes tier 3
/// alone.
/// </summary>
public class VIPTierCondition : Condition
{
	public const string ConfigKey = "VIPTier";

	public VIPTierCondition(int tier)
	{
		Tier = tier;
	}

	public int Tier { get; private set; }

	public override bool IsValid()
	{
		return UserManager.Instance.User.CalculateVIPTier() == Tier;
	}
}
