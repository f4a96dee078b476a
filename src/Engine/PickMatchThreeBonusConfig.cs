namespace Engine
{
	public class PickMatchThreeBonusConfig
	{
	}
}
