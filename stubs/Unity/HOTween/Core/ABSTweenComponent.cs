// Stand-in for HOTween: ABSTweenComponent, the time line that tweeners and sequences share (loops, play state, callbacks).
using System;
using System.Collections.Generic;

namespace Holoville.HOTween.Core
{
	public abstract class ABSTweenComponent : IHOTweenComponent
	{
		internal int _loops = 1;
		internal LoopType _loopType = LoopType.Restart;
		internal float fullElapsed;
		internal int curLoop;
		internal bool isPaused;
		internal bool destroyed;
		internal bool started;
		internal bool sequenced;
		internal bool _isComplete;
		internal TweenDelegate.TweenCallback onStart;
		internal TweenDelegate.TweenCallback onUpdate;
		internal TweenDelegate.TweenCallback onComplete;
		internal TweenDelegate.TweenCallbackWParms onCompleteWParms;
		internal object[] onCompleteParms;

		public bool isComplete { get { return _isComplete; } }
		public int loops { get { return _loops; } set { _loops = value; } }
		public LoopType loopType { get { return _loopType; } set { _loopType = value; } }

		internal abstract float Duration { get; }
		internal float FullDuration { get { return _loops < 0 ? float.PositiveInfinity : Duration * Math.Max(1, _loops); } }

		// Puts the component at the given time of its whole time line (loops included).
		internal abstract void GoTo(float p_time, bool p_callbacks);
		internal abstract bool IsLinkedTo(object p_target);
		internal abstract void CollectTweeners(object p_target, List<Tweener> p_list);

		internal virtual void Update(float p_elapsed)
		{
			GoTo(fullElapsed + p_elapsed, true);
		}

		public void Play()
		{
			isPaused = false;
			if (!sequenced && !destroyed) HOTween.Add(this);
		}

		public void Pause()
		{
			isPaused = true;
		}

		public void GoToAndPlay(float p_time)
		{
			if (destroyed) return;
			GoTo(p_time, false);
			Play();
		}

		public void Complete()
		{
			if (destroyed) return;
			if (float.IsInfinity(FullDuration))
			{
				Kill();
				return;
			}
			GoTo(FullDuration, true);
			if (!sequenced) Kill();
		}

		public virtual void Kill()
		{
			destroyed = true;
			HOTween.Remove(this);
		}

		// Finds the loop and the time in it for a time of the whole time line; true once past the end.
		internal bool Locate(float p_time, out int p_loop, out float p_loopTime)
		{
			float d = Duration;
			if (_loops >= 0 && p_time >= FullDuration)
			{
				p_loop = Math.Max(1, _loops) - 1;
				p_loopTime = d;
				return true;
			}
			if (d <= 0 || float.IsInfinity(d))
			{
				p_loop = 0;
				p_loopTime = d <= 0 ? 0 : p_time;
				return false;
			}
			p_loop = (int)Math.Min(Math.Floor(p_time / d), int.MaxValue - 1);
			p_loopTime = Math.Min(p_time - p_loop * d, d);
			return false;
		}

		internal void SetComplete(bool p_done, bool p_callbacks)
		{
			if (p_callbacks && onUpdate != null) onUpdate();
			if (!p_done)
			{
				_isComplete = false;
				return;
			}
			if (_isComplete) return;
			_isComplete = true;
			if (!p_callbacks) return;
			if (onComplete != null) onComplete();
			if (onCompleteWParms != null) onCompleteWParms(new TweenEvent(this, onCompleteParms));
		}
	}
}
