namespace Engine
{
	public class FindPairBonusMachine
	{
	}
}
