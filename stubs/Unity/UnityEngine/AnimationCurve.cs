// Stand-in for UnityEngine: AnimationCurve, keys evaluated by cubic Hermite interpolation (clamped outside the keys).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	[Serializable]
	public class AnimationCurve
	{
		public Keyframe[] m_Keys;

		public AnimationCurve(params Keyframe[] keys) { m_Keys = keys == null ? new Keyframe[0] : (Keyframe[])keys.Clone(); Sort(); }

		public AnimationCurve() : this(new Keyframe[0])
		{
		}

		public Keyframe[] keys { get { return (Keyframe[])m_Keys.Clone(); } set { m_Keys = (Keyframe[])value.Clone(); Sort(); } }
		public int length { get { return m_Keys.Length; } }
		public Keyframe this[int index] { get { return m_Keys[index]; } }

		public int AddKey(float time, float value) { return AddKey(new Keyframe(time, value)); }

		/// <summary>
		/// Unlike Unity, which returns -1 and adds nothing when a key already sits at that time,
		/// this adds the duplicate key.
		/// </summary>
		public int AddKey(Keyframe key)
		{
			List<Keyframe> list = new List<Keyframe>(m_Keys);
			list.Add(key);
			m_Keys = list.ToArray();
			Sort();
			return Array.IndexOf(m_Keys, key);
		}

		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			float t = timeEnd == timeStart ? 0f : (valueEnd - valueStart) / (timeEnd - timeStart);
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, t), new Keyframe(timeEnd, valueEnd, t, 0f));
		}

		public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f), new Keyframe(timeEnd, valueEnd, 0f, 0f));
		}

		public float Evaluate(float time)
		{
			if (m_Keys.Length == 0) return 0f;
			// Times outside the keys always clamp; no wrap mode is supported.
			if (time <= m_Keys[0].time) return m_Keys[0].value;
			Keyframe last = m_Keys[m_Keys.Length - 1];
			if (time >= last.time) return last.value;
			int i = 1;
			while (m_Keys[i].time < time) i++;
			Keyframe a = m_Keys[i - 1], b = m_Keys[i];
			float dt = b.time - a.time;
			if (dt <= 0f) return b.value;
			if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) return a.value;
			float t = (time - a.time) / dt, t2 = t * t, t3 = t2 * t;
			return (2f * t3 - 3f * t2 + 1f) * a.value + (t3 - 2f * t2 + t) * dt * a.outTangent + (-2f * t3 + 3f * t2) * b.value + (t3 - t2) * dt * b.inTangent;
		}

		void Sort() { Array.Sort(m_Keys, (x, y) => x.time.CompareTo(y.time)); }
	}
}
