namespace Collapsing
{
	public class CollapsingReelGame
	{
	}
}
