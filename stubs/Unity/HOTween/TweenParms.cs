// Stand-in for HOTween: TweenParms, the chained settings of a tweener (properties, easing, delay, loops, callbacks).
using System.Collections.Generic;
using Holoville.HOTween.Core;
using Holoville.HOTween.Core.Easing;
using UnityEngine;

namespace Holoville.HOTween
{
	public class TweenParms
	{
		internal struct PropData
		{
			public string name;
			public object value;
			public bool isRelative;
		}

		internal readonly List<PropData> props = new List<PropData>();
		internal TweenDelegate.EaseFunc ease = EaseMap.Get(HOTween.defEaseType);
		internal float delay;
		internal bool speedBased;
		int loops = 1;
		LoopType loopType = LoopType.Restart;
		TweenDelegate.TweenCallback onStart;
		TweenDelegate.TweenCallback onUpdate;
		TweenDelegate.TweenCallback onComplete;
		TweenDelegate.TweenCallbackWParms onCompleteWParms;
		object[] onCompleteParms;

		public TweenParms Prop(string p_propName, object p_endVal)
		{
			return Prop(p_propName, p_endVal, false);
		}

		public TweenParms Prop(string p_propName, object p_endVal, bool isRelative)
		{
			props.Add(new PropData { name = p_propName, value = p_endVal, isRelative = isRelative });
			return this;
		}

		public TweenParms Ease(EaseType p_easeType)
		{
			ease = EaseMap.Get(p_easeType);
			return this;
		}

		public TweenParms Ease(AnimationCurve p_easeAnimationCurve)
		{
			ease = EaseMap.Get(p_easeAnimationCurve);
			return this;
		}

		public TweenParms Delay(float p_delay)
		{
			delay = p_delay;
			return this;
		}

		public TweenParms SpeedBased()
		{
			speedBased = true;
			return this;
		}

		public TweenParms Loops(int p_loops)
		{
			loops = p_loops;
			return this;
		}

		public TweenParms Loops(int p_loops, LoopType p_loopType)
		{
			loops = p_loops;
			loopType = p_loopType;
			return this;
		}

		public TweenParms OnStart(TweenDelegate.TweenCallback p_function)
		{
			onStart = p_function;
			return this;
		}

		public TweenParms OnUpdate(TweenDelegate.TweenCallback p_function)
		{
			onUpdate = p_function;
			return this;
		}

		public TweenParms OnComplete(TweenDelegate.TweenCallback p_function)
		{
			onComplete = p_function;
			return this;
		}

		internal TweenParms OnCompleteWParms(TweenDelegate.TweenCallbackWParms p_function, object[] p_funcParms)
		{
			onCompleteWParms = p_function;
			onCompleteParms = p_funcParms;
			return this;
		}

		internal void Apply(ABSTweenComponent p_tween)
		{
			p_tween._loops = loops;
			p_tween._loopType = loopType;
			p_tween.onStart = onStart;
			p_tween.onUpdate = onUpdate;
			p_tween.onComplete = onComplete;
			p_tween.onCompleteWParms = onCompleteWParms;
			p_tween.onCompleteParms = onCompleteParms;
		}
	}
}
