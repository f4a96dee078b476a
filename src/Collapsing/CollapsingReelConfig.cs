namespace Collapsing
{
	public class CollapsingReelConfig
	{
	}
}
