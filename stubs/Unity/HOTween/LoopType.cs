// Stand-in for HOTween: LoopType, how a tween repeats (from the start, back and forth, or adding up).
namespace Holoville.HOTween
{
	public enum LoopType
	{
		Restart,
		Yoyo,
		Incremental
	}
}
