namespace Collapsing
{
	public class CollapsingReelGameResult
	{
	}
}
