// Stand-in for HOTween: PathType, the shape of a path tween (a curve through its points).
namespace Holoville.HOTween
{
	public enum PathType
	{
		Curved
	}
}
