namespace Engine
{
	public class TripleWheelConfig : BonusBaseConfig
	{
	}
}
