namespace Engine
{
	public class MatchXPickFeature : BasicBonusFeature
	{
	}
}
