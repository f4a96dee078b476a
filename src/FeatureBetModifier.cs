/*
 * Per-machine modifier carrying a bonus type, a feature bet percent and a minimum qualifying bet,
 * which GameEventManager exposes through GetFeatureBetPercent and GetQualifyingBet.
 */
using System.Collections.Generic;

public class FeatureBetModifier : BaseMultiMachineModifier
{
	public FeatureBetModifier(List<object> machines, string bonusType, double minBet, double minQualifyingBet) : base(machines)
	{
		BonusType = bonusType;
		FeatureBetPercent = minBet;
		MinQualifyingBet = minQualifyingBet;
	}

	public const string ConfigKey = "FeatureBetModifier";

	public string BonusType { get; set; }
	public double FeatureBetPercent { get; set; }
	public double MinQualifyingBet { get; set; }
}
