namespace Engine
{
	public class CrossFeatureStateContainer
	{
	}
}
