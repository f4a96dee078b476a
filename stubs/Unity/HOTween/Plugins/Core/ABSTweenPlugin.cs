// Stand-in for HOTween: ABSTweenPlugin, tweens one field or property of a target (found by reflection) from its start to its end value.
using System;
using System.Reflection;
using Holoville.HOTween.Core;
using Holoville.HOTween.Core.Easing;
using UnityEngine;

namespace Holoville.HOTween.Plugins.Core
{
	public abstract class ABSTweenPlugin
	{
		const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static Type plugDouble;

		protected object _startVal;
		protected object _endVal;
		protected float _duration;
		protected bool isRelative;
		protected Tweener tweenObj;
		protected TweenDelegate.EaseFunc ease;

		internal ValueSplit split;
		double[] startValues;
		double[] endValues;
		double[] changeValues;
		object target;
		object origEndVal;
		PropertyInfo propInfo;
		FieldInfo fieldInfo;

		protected ABSTweenPlugin(object p_endVal, bool p_isRelative)
		{
			_endVal = p_endVal;
			isRelative = p_isRelative;
		}

		protected ABSTweenPlugin(object p_endVal, EaseType p_easeType, bool p_isRelative) : this(p_endVal, p_isRelative)
		{
			ease = EaseMap.Get(p_easeType);
		}

		protected ABSTweenPlugin(object p_endVal, AnimationCurve p_easeAnimCurve, bool p_isRelative) : this(p_endVal, p_isRelative)
		{
			ease = EaseMap.Get(p_easeAnimCurve);
		}

		protected virtual object startVal
		{
			get { return _startVal; }
			set
			{
				_startVal = value;
				startValues = split.Split(value);
				if (tweenObj.isFrom && isRelative)
				{
					for (int i = 0; i < startValues.Length; i++) startValues[i] += endValues[i];
				}
			}
		}

		protected virtual object endVal
		{
			get { return _endVal; }
			set
			{
				_endVal = value;
				endValues = split.Split(value);
			}
		}

		protected virtual float GetSpeedBasedDuration(float p_speed)
		{
			double length = 0;
			foreach (double c in changeValues) length += c * c;
			return (float)(Math.Sqrt(length) / Math.Abs(p_speed));
		}

		protected virtual void SetChangeVal()
		{
			bool byAmount = isRelative && !tweenObj.isFrom;
			changeValues = new double[endValues.Length];
			for (int i = 0; i < changeValues.Length; i++)
			{
				changeValues[i] = byAmount ? endValues[i] : endValues[i] - startValues[i];
				if (split.angles && !byAmount) changeValues[i] -= 360 * Math.Round(changeValues[i] / 360);
			}
		}

		protected virtual void SetIncremental(int p_diffIncr)
		{
			for (int i = 0; i < startValues.Length; i++) startValues[i] += changeValues[i] * p_diffIncr;
		}

		protected virtual void SetIncrementalRestart()
		{
		}

		protected virtual void DoUpdate(float p_totElapsed)
		{
			double f = ease(p_totElapsed, 0f, 1f, _duration, tweenObj.easeOvershootOrAmplitude, tweenObj.easePeriod);
			double[] values = new double[startValues.Length];
			for (int i = 0; i < values.Length; i++) values[i] = startValues[i] + changeValues[i] * f;
			SetValue(split.Join(values));
		}

		protected object GetValue()
		{
			return propInfo != null ? propInfo.GetValue(target, null) : fieldInfo.GetValue(target);
		}

		protected void SetValue(object p_value)
		{
			Type type = propInfo != null ? propInfo.PropertyType : fieldInfo.FieldType;
			if (p_value != null && p_value.GetType() != type && type.IsPrimitive && p_value is IConvertible) p_value = Convert.ChangeType(p_value, type);
			if (propInfo != null) propInfo.SetValue(target, p_value, null);
			else fieldInfo.SetValue(target, p_value);
		}

		// Finds the field or property, picks the plug-in for its type when none is given, and ties the plug-in to the tweener.
		internal static ABSTweenPlugin Create(Tweener p_tweener, object p_target, string p_propName, object p_value, bool p_isRelative, TweenDelegate.EaseFunc p_ease)
		{
			if (p_target == null)
			{
				Debug.LogWarning("HOTween : can't tween " + p_propName + " of a null target");
				return null;
			}
			PropertyInfo prop = null;
			FieldInfo field = null;
			for (Type t = p_target.GetType(); t != null && prop == null && field == null; t = t.BaseType)
			{
				prop = t.GetProperty(p_propName, Members);
				if (prop != null && (!prop.CanRead || !prop.CanWrite || prop.GetIndexParameters().Length > 0)) prop = null;
				if (prop == null) field = t.GetField(p_propName, Members);
			}
			if (prop == null && field == null)
			{
				Debug.LogWarning("HOTween : " + p_target.GetType().Name + " has no field or property " + p_propName);
				return null;
			}
			Type type = prop != null ? prop.PropertyType : field.FieldType;
			ABSTweenPlugin plugin = p_value as ABSTweenPlugin;
			if (plugin == null)
			{
				if (type == typeof(double))
				{
					if (plugDouble == null) plugDouble = FindType("Holoville.HOTween.Plugins.Core.PlugDouble");
					if (plugDouble != null) plugin = (ABSTweenPlugin)Activator.CreateInstance(plugDouble, Convert.ToDouble(p_value), p_isRelative);
				}
				else
				{
					ValueSplit split = ValueSplit.For(type);
					if (split != null) plugin = new PlugValue(p_value, p_isRelative, split);
				}
				// Only double and the types ValueSplit handles get a plug-in in this stub. Other
				// types, such as string, Rect or Vector4, log a warning and give null, unlike
				// HOTween, which has plug-ins for them.
				if (plugin == null)
				{
					Debug.LogWarning("HOTween : no plug-in can tween " + p_propName + " of type " + type.Name);
					return null;
				}
			}
			plugin.tweenObj = p_tweener;
			plugin.target = p_target;
			plugin.propInfo = prop;
			plugin.fieldInfo = field;
			plugin.origEndVal = plugin._endVal;
			if (plugin.ease == null) plugin.ease = p_ease;
			return plugin;
		}

		internal void Startup()
		{
			if (tweenObj.isFrom)
			{
				endVal = GetValue();
				startVal = origEndVal;
			}
			else
			{
				endVal = origEndVal;
				startVal = GetValue();
			}
			SetChangeVal();
		}

		internal void SetDuration(float p_duration)
		{
			_duration = p_duration;
		}

		internal float SetSpeedBasedDuration(float p_speed)
		{
			float duration = GetSpeedBasedDuration(p_speed);
			_duration = float.IsNaN(duration) || duration < Tweener.MinDuration ? Tweener.MinDuration : duration;
			return _duration;
		}

		internal void Shift(int p_diffIncr)
		{
			SetIncremental(p_diffIncr);
		}

		internal void Update(float p_totElapsed)
		{
			DoUpdate(Math.Min(p_totElapsed, _duration));
		}

		static Type FindType(string p_name)
		{
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type type = assembly.GetType(p_name, false);
				if (type != null) return type;
			}
			return null;
		}
	}
}
