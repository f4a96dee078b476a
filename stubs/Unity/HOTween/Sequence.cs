// Stand-in for HOTween: Sequence, a time line of tweeners, nested sequences, intervals and callbacks.
using System;
using System.Collections.Generic;
using Holoville.HOTween.Core;

namespace Holoville.HOTween
{
	public class Sequence : ABSTweenComponent
	{
		class Item
		{
			public float start;
			public ABSTweenComponent tween;
			public TweenDelegate.TweenCallback callback;
			public bool fired;
		}

		readonly List<Item> items = new List<Item>();
		float duration;
		float loopTime;

		public Sequence()
		{
			isPaused = true;
		}

		public Sequence(SequenceParms p_parms) : this()
		{
			p_parms.Apply(this);
		}

		internal override float Duration { get { return duration; } }

		public float Append(IHOTweenComponent p_twMember)
		{
			return Insert(duration, p_twMember);
		}

		public float AppendInterval(float p_duration)
		{
			duration += p_duration;
			return duration;
		}

		public float AppendCallback(TweenDelegate.TweenCallback p_callback)
		{
			return InsertCallback(duration, p_callback);
		}

		public float Insert(float p_time, IHOTweenComponent p_twMember)
		{
			ABSTweenComponent tween = p_twMember as ABSTweenComponent;
			if (tween == null || tween == this) return duration;
			HOTween.Remove(tween);
			tween.sequenced = true;
			tween.isPaused = false;
			Add(new Item { start = p_time, tween = tween });
			duration = Math.Max(duration, p_time + tween.FullDuration);
			return duration;
		}

		public float InsertCallback(float p_time, TweenDelegate.TweenCallback p_callback)
		{
			Add(new Item { start = p_time, callback = p_callback });
			duration = Math.Max(duration, p_time);
			return duration;
		}

		public void Clear()
		{
			foreach (Item item in items)
			{
				if (item.tween != null) item.tween.Kill();
			}
			items.Clear();
			duration = loopTime = fullElapsed = 0;
			curLoop = 0;
			_isComplete = false;
		}

		public override void Kill()
		{
			base.Kill();
			foreach (Item item in items.ToArray())
			{
				if (item.tween != null) item.tween.Kill();
			}
		}

		internal override void GoTo(float p_time, bool p_callbacks)
		{
			if (destroyed) return;
			started = true;
			int loop;
			float t;
			bool done = Locate(Math.Max(0, p_time), out loop, out t);
			if (loop < curLoop)
			{
				Rewind();
				curLoop = 0;
			}
			for (int guard = 0; curLoop < loop && guard < 1000; guard++)
			{
				Seek(_loopType == LoopType.Yoyo && curLoop % 2 == 1 ? 0 : duration, p_callbacks);
				if (destroyed) return;
				curLoop++;
				if (_loopType != LoopType.Yoyo) Rewind();
			}
			curLoop = loop;
			Seek(_loopType == LoopType.Yoyo && loop % 2 == 1 ? duration - t : t, p_callbacks);
			if (destroyed) return;
			fullElapsed = done ? FullDuration : Math.Max(0, p_time);
			SetComplete(done, p_callbacks);
		}

		internal override bool IsLinkedTo(object p_target)
		{
			foreach (Item item in items)
			{
				if (item.tween != null && item.tween.IsLinkedTo(p_target)) return true;
			}
			return false;
		}

		internal override void CollectTweeners(object p_target, List<Tweener> p_list)
		{
			foreach (Item item in items)
			{
				if (item.tween != null && !item.tween.destroyed) item.tween.CollectTweeners(p_target, p_list);
			}
		}

		void Add(Item p_item)
		{
			int i = items.Count;
			while (i > 0 && items[i - 1].start > p_item.start) i--;
			items.Insert(i, p_item);
		}

		void Rewind()
		{
			Seek(0, false);
			foreach (Item item in items) item.fired = false;
		}

		// Moves the current loop's time to p_loopTime: forward it starts, updates and completes the members it
		// passes and calls the callbacks; backward it puts the members back, latest first.
		void Seek(float p_loopTime, bool p_callbacks)
		{
			Item[] list = items.ToArray();
			if (p_loopTime >= loopTime)
			{
				foreach (Item item in list)
				{
					if (destroyed) return;
					if (p_loopTime < item.start) break;
					if (item.callback != null)
					{
						if (item.fired) continue;
						item.fired = true;
						if (p_callbacks) item.callback();
					}
					else if (!item.tween.destroyed)
					{
						float local = Math.Min(p_loopTime - item.start, item.tween.FullDuration);
						if (!item.tween.started || item.tween.fullElapsed != local) item.tween.GoTo(local, p_callbacks);
					}
				}
			}
			else
			{
				for (int i = list.Length - 1; i >= 0; i--)
				{
					Item item = list[i];
					float local = p_loopTime - item.start;
					if (item.callback != null)
					{
						if (local < 0) item.fired = false;
					}
					else if (!item.tween.destroyed && item.tween.started)
					{
						local = Math.Max(0, local);
						if (item.tween.fullElapsed != local) item.tween.GoTo(local, false);
					}
				}
			}
			loopTime = p_loopTime;
		}
	}
}
