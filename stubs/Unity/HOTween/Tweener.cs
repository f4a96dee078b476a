// Stand-in for HOTween: Tweener, moves fields and properties of one target over time through its plug-ins.
using System;
using System.Collections.Generic;
using Holoville.HOTween.Core;
using Holoville.HOTween.Plugins.Core;

namespace Holoville.HOTween
{
	public class Tweener : ABSTweenComponent
	{
		internal const float MinDuration = 0.0001f;

		public readonly float easeOvershootOrAmplitude = 1.70158f;
		public readonly float easePeriod = 0f;

		readonly object target;
		readonly bool from;
		readonly List<ABSTweenPlugin> plugins = new List<ABSTweenPlugin>();
		float duration;
		float speed;
		bool speedBased;
		bool durationKnown;
		float delayLeft;
		bool startFired;

		internal Tweener(object p_target, float p_duration, TweenParms p_parms, bool p_isFrom)
		{
			target = p_target;
			from = p_isFrom;
			speedBased = p_parms.speedBased;
			speed = p_duration;
			duration = Math.Max(p_duration, MinDuration);
			durationKnown = !speedBased;
			delayLeft = p_parms.delay;
			p_parms.Apply(this);
			foreach (TweenParms.PropData prop in p_parms.props)
			{
				ABSTweenPlugin plugin = ABSTweenPlugin.Create(this, target, prop.name, prop.value, prop.isRelative, p_parms.ease);
				if (plugin != null) plugins.Add(plugin);
			}
			if (from) GoTo(0, false);
		}

		public bool isFrom { get { return from; } }

		internal override float Duration
		{
			get
			{
				if (!durationKnown)
				{
					foreach (ABSTweenPlugin plugin in plugins) plugin.Startup();
					SetSpeedBasedDuration();
				}
				return duration;
			}
		}

		internal override void Update(float p_elapsed)
		{
			if (delayLeft > 0)
			{
				delayLeft -= p_elapsed;
				if (delayLeft > 0) return;
				p_elapsed = -delayLeft;
				delayLeft = 0;
			}
			base.Update(p_elapsed);
		}

		internal override void GoTo(float p_time, bool p_callbacks)
		{
			if (destroyed) return;
			if (target is UnityEngine.Object && (UnityEngine.Object)target == null)
			{
				Kill();
				return;
			}
			if (!started)
			{
				started = true;
				foreach (ABSTweenPlugin plugin in plugins) plugin.Startup();
				if (speedBased) SetSpeedBasedDuration();
				else foreach (ABSTweenPlugin plugin in plugins) plugin.SetDuration(duration);
			}
			if (p_callbacks && !startFired)
			{
				startFired = true;
				if (onStart != null) onStart();
			}
			int loop;
			float t;
			bool done = Locate(Math.Max(0, p_time), out loop, out t);
			fullElapsed = done ? FullDuration : Math.Max(0, p_time);
			if (_loopType == LoopType.Incremental && loop != curLoop)
			{
				foreach (ABSTweenPlugin plugin in plugins) plugin.Shift(loop - curLoop);
			}
			curLoop = loop;
			if (_loopType == LoopType.Yoyo && loop % 2 == 1) t = duration - t;
			foreach (ABSTweenPlugin plugin in plugins) plugin.Update(t);
			SetComplete(done, p_callbacks);
		}

		internal override bool IsLinkedTo(object p_target)
		{
			return ReferenceEquals(target, p_target);
		}

		internal override void CollectTweeners(object p_target, List<Tweener> p_list)
		{
			if (ReferenceEquals(target, p_target)) p_list.Add(this);
		}

		void SetSpeedBasedDuration()
		{
			duration = MinDuration;
			foreach (ABSTweenPlugin plugin in plugins) duration = Math.Max(duration, plugin.SetSpeedBasedDuration(speed));
			durationKnown = true;
		}
	}
}
