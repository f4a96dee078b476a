// Stand-in for HOTween: TweenParms.OnComplete taking a TweenEvent callback. It is an extension, not a second instance overload, so that
// the game's parameterless `OnComplete(delegate { ... })` binds to the plain callback under the C# compiler instead of being ambiguous.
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
