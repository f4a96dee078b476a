/// <summary>
/// The tier reached in a VIP level-up, given to triggers to check.
/// </summary>
public class VIPLevelUpTriggerParams : TriggerParams
{
	public int Tier { get; private set; }

	public VIPLevelUpTriggerParams(int tier)
	{
		Tier = tier;
	}
}
