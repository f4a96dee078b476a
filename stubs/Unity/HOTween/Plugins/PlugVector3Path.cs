// Stand-in for HOTween: PlugVector3Path, moves a Vector3 along a Catmull-Rom curve from its current value through the given points.
using System;
using System.Collections.Generic;
using Holoville.HOTween.Plugins.Core;
using UnityEngine;

namespace Holoville.HOTween.Plugins
{
	public class PlugVector3Path : ABSTweenPlugin
	{
		Vector3[] points;

		/// <summary>
		/// p_type is ignored; every path is built as a Catmull-Rom curve.
		/// </summary>
		public PlugVector3Path(Vector3[] p_path, PathType p_type) : base(p_path, false)
		{
		}

		protected override object startVal
		{
			get { return _startVal; }
			set { _startVal = value; }
		}

		protected override object endVal
		{
			get { return _endVal; }
			set { _endVal = value; }
		}

		protected override float GetSpeedBasedDuration(float p_speed)
		{
			float length = 0;
			Vector3 prev = points[0];
			for (int i = 1; i <= 10 * (points.Length - 1); i++)
			{
				Vector3 p = Point(i / (10f * (points.Length - 1)));
				length += (p - prev).magnitude;
				prev = p;
			}
			return length / Math.Abs(p_speed);
		}

		protected override void SetChangeVal()
		{
			List<Vector3> list = new List<Vector3>();
			if (_startVal is Vector3) list.Add((Vector3)_startVal);
			foreach (Vector3 p in (Vector3[])_endVal)
			{
				if (list.Count == 0 || list[list.Count - 1] != p) list.Add(p);
			}
			if (list.Count == 1) list.Add(list[0]);
			points = list.ToArray();
		}

		protected override void SetIncremental(int p_diffIncr)
		{
			Vector3 shift = (points[points.Length - 1] - points[0]) * p_diffIncr;
			for (int i = 0; i < points.Length; i++) points[i] += shift;
		}

		protected override void DoUpdate(float p_totElapsed)
		{
			SetValue(Point(ease(p_totElapsed, 0f, 1f, _duration, tweenObj.easeOvershootOrAmplitude, tweenObj.easePeriod)));
		}

		Vector3 Point(float p_t)
		{
			int last = points.Length - 1;
			float s = p_t * last;
			int i = Math.Min(Math.Max((int)Math.Floor(s), 0), last - 1);
			float u = s - i;
			Vector3 p1 = points[i];
			Vector3 p2 = points[i + 1];
			Vector3 p0 = i > 0 ? points[i - 1] : p1 * 2 - p2;
			Vector3 p3 = i + 2 <= last ? points[i + 2] : p2 * 2 - p1;
			return 0.5f * (p1 * 2 + (p2 - p0) * u + (p0 * 2 - p1 * 5 + p2 * 4 - p3) * (u * u) + (p1 * 3 - p0 - p2 * 3 + p3) * (u * u * u));
		}
	}
}
