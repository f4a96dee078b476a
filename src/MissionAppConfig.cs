/// <summary>
/// Mission settings: a leveling switch and an energy extend ratio.
/// </summary>
public class MissionAppConfig
{
	public bool DisableLeveling { get; set; }
	public double EnergyExtendRatio { get; set; }
}
