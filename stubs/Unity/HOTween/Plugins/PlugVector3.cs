// Stand-in for HOTween: PlugVector3, tweens a Vector3.
using Holoville.HOTween.Plugins.Core;
using UnityEngine;

namespace Holoville.HOTween.Plugins
{
	public class PlugVector3 : ABSTweenPlugin
	{
		public PlugVector3(Vector3 p_endVal) : base(p_endVal, false)
		{
			split = ValueSplit.For(typeof(Vector3));
		}
	}
}
