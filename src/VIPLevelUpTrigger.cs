/// <summary>
/// Valid only for a VIP level-up, at any tier or only the set Tier.
/// </summary>
public class VIPLevelUpTrigger : Trigger
{
	public int? Tier { get; set; }

	public override bool IsValid(TriggerParams triggerParams)
	{
		VIPLevelUpTriggerParams levelUp = triggerParams as VIPLevelUpTriggerParams;
		return levelUp != null && (Tier == null || Tier == levelUp.Tier);
	}
}
