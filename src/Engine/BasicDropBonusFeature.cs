namespace Engine
{
	public class BasicDropBonusFeature
	{
	}
}
