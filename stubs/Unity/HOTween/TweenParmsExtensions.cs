// Stand-in for HOTween: TweenParms.OnComplete with a TweenEvent callback, an extension so that a parameterless `delegate { }` binds to the plain OnComplete.
using Holoville.HOTween.Core;

namespace Holoville.HOTween
{
	public static class TweenParmsExtensions
	{
		public static TweenParms OnComplete(this TweenParms p_parms, TweenDelegate.TweenCallbackWParms p_function, params object[] p_funcParms)
		{
			return p_parms.OnCompleteWParms(p_function, p_funcParms);
		}
	}
}
