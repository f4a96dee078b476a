namespace Engine
{
	public class BreakingChainsSlotFeature
	{
	}
}
