namespace Engine
{
	public class BonusBaseConfig
	{
	}
}
