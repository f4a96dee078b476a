// Stand-in for HOTween: HOTween, creates tweens and runs every playing one on each frame of the engine loop.
using System;
using System.Collections.Generic;
using Holoville.HOTween.Core;
using UnityEngine;

namespace Holoville.HOTween
{
	public static class HOTween
	{
		internal const EaseType defEaseType = EaseType.EaseOutQuad;

		static readonly List<ABSTweenComponent> tweens = new List<ABSTweenComponent>();
		static HOTweenRunner runner;

		public static Tweener To(object p_target, float p_duration, TweenParms p_parms)
		{
			Tweener tweener = new Tweener(p_target, p_duration, p_parms, false);
			Add(tweener);
			return tweener;
		}

		public static Tweener To(object p_target, float p_duration, string p_propName, object p_endVal)
		{
			return To(p_target, p_duration, new TweenParms().Prop(p_propName, p_endVal));
		}

		public static Tweener From(object p_target, float p_duration, TweenParms p_parms)
		{
			Tweener tweener = new Tweener(p_target, p_duration, p_parms, true);
			Add(tweener);
			return tweener;
		}

		public static void Kill()
		{
			foreach (ABSTweenComponent tween in tweens.ToArray()) tween.Kill();
		}

		public static void Kill(object p_target)
		{
			ABSTweenComponent component = p_target as ABSTweenComponent;
			if (component != null)
			{
				component.Kill();
				return;
			}
			foreach (ABSTweenComponent tween in tweens.ToArray())
			{
				if (tween.IsLinkedTo(p_target)) tween.Kill();
			}
		}

		public static void Complete(object p_target)
		{
			foreach (ABSTweenComponent tween in tweens.ToArray())
			{
				if (!tween.destroyed && tween.IsLinkedTo(p_target)) tween.Complete();
			}
		}

		public static List<Tweener> GetTweenersByTarget(object p_target, bool p_includeNestedTweens)
		{
			List<Tweener> list = new List<Tweener>();
			foreach (ABSTweenComponent tween in tweens)
			{
				if (tween.destroyed) continue;
				if (tween is Tweener || p_includeNestedTweens) tween.CollectTweeners(p_target, list);
			}
			return list;
		}

		internal static void Add(ABSTweenComponent p_tween)
		{
			if (runner == null)
			{
				GameObject go = new GameObject("HOTween");
				go.hideFlags = HideFlags.HideAndDontSave;
				UnityEngine.Object.DontDestroyOnLoad(go);
				runner = go.AddComponent<HOTweenRunner>();
			}
			if (!tweens.Contains(p_tween)) tweens.Add(p_tween);
		}

		internal static void Remove(ABSTweenComponent p_tween)
		{
			tweens.Remove(p_tween);
		}

		internal static void Update(float p_elapsed)
		{
			foreach (ABSTweenComponent tween in tweens.ToArray())
			{
				if (tween.destroyed || tween.isPaused) continue;
				try
				{
					tween.Update(p_elapsed);
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					tween.Kill();
				}
				if (tween.isComplete && !tween.destroyed) tween.Kill();
			}
		}

		internal static void RunnerDestroyed(HOTweenRunner p_runner)
		{
			if (runner != p_runner) return;
			runner = null;
			tweens.Clear();
		}
	}

	internal sealed class HOTweenRunner : MonoBehaviour
	{
		void Update()
		{
			HOTween.Update(Time.deltaTime);
		}

		void OnDestroy()
		{
			HOTween.RunnerDestroyed(this);
		}
	}
}
