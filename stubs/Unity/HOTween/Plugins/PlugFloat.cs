// Stand-in for HOTween: PlugFloat, tweens a float.
using Holoville.HOTween.Plugins.Core;

namespace Holoville.HOTween.Plugins
{
	public class PlugFloat : ABSTweenPlugin
	{
		public PlugFloat(float p_endVal) : base(p_endVal, false)
		{
			split = ValueSplit.For(typeof(float));
		}
	}
}
