using Engine;

/// <summary>
/// Plain data for one hype effect: its type, machine, slot config, hit flag and spin result.
/// </summary>
public class HypeEffect
{
	public HypeType Type;
	public ISlotMachine Machine;
	public SlotConfig SlotConfig;
	public bool IsHit;
	public SpinResult Result;
}
