// Stand-in for HOTween: the plug-in picked for a plain end value (float, int, Vector2, Vector3, Color, Quaternion) and ValueSplit, which turns such values into numbers and back.
using System;
using UnityEngine;

namespace Holoville.HOTween.Plugins.Core
{
	internal sealed class PlugValue : ABSTweenPlugin
	{
		internal PlugValue(object p_endVal, bool p_isRelative, ValueSplit p_split) : base(p_endVal, p_isRelative)
		{
			split = p_split;
		}
	}

	internal sealed class ValueSplit
	{
		internal readonly bool angles;
		readonly Func<object, double[]> split;
		readonly Func<double[], object> join;

		ValueSplit(Func<object, double[]> p_split, Func<double[], object> p_join, bool p_angles)
		{
			split = p_split;
			join = p_join;
			angles = p_angles;
		}

		internal double[] Split(object p_value) { return split(p_value); }
		internal object Join(double[] p_values) { return join(p_values); }

		internal static ValueSplit For(Type p_type)
		{
			if (p_type == typeof(float)) return new ValueSplit(v => new[] { Convert.ToDouble(v) }, c => (float)c[0], false);
			if (p_type == typeof(int)) return new ValueSplit(v => new[] { Convert.ToDouble(v) }, c => (int)Math.Round(c[0]), false);
			if (p_type == typeof(Vector2)) return new ValueSplit(v => { Vector2 a = (Vector2)v; return new double[] { a.x, a.y }; }, c => new Vector2((float)c[0], (float)c[1]), false);
			if (p_type == typeof(Vector3)) return new ValueSplit(Vector3Values, c => new Vector3((float)c[0], (float)c[1], (float)c[2]), false);
			if (p_type == typeof(Color)) return new ValueSplit(v => { Color a = (Color)v; return new double[] { a.r, a.g, a.b, a.a }; }, c => new Color((float)c[0], (float)c[1], (float)c[2], (float)c[3]), false);
			if (p_type == typeof(Quaternion)) return new ValueSplit(v => Vector3Values(v is Quaternion ? ((Quaternion)v).eulerAngles : v), c => Quaternion.Euler((float)c[0], (float)c[1], (float)c[2]), true);
			return null;
		}

		static double[] Vector3Values(object p_value)
		{
			Vector3 a = (Vector3)p_value;
			return new double[] { a.x, a.y, a.z };
		}
	}
}
