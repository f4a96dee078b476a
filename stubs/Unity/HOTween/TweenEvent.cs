// Stand-in for HOTween: TweenEvent, what a callback with parameters receives.
namespace Holoville.HOTween
{
	public class TweenEvent
	{
		internal TweenEvent(IHOTweenComponent p_tween, object[] p_parms)
		{
			tween = p_tween;
			parms = p_parms;
		}

		public IHOTweenComponent tween { get; private set; }
		public object[] parms { get; private set; }
	}
}
