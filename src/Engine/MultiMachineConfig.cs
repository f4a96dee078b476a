namespace Engine
{
	// The config of a game that plays several single-line machines together.
	public class MultiMachineConfig : BonusBaseConfig
	{
	}
}
