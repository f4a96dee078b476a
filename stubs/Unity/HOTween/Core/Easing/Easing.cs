// Stand-in for HOTween: the easing equations (Robert Penner's), each as (time, start, change, duration, overshoot or amplitude, period).
using System;
using UnityEngine;

namespace Holoville.HOTween.Core.Easing
{
	public static class Linear
	{
		public static float EaseNone(float t, float b, float c, float d, float a, float p) { return c * t / d + b; }
	}

	public static class Sine
	{
		const float HalfPi = (float)(Math.PI / 2);

		public static float EaseIn(float t, float b, float c, float d, float a, float p) { return -c * (float)Math.Cos(t / d * HalfPi) + c + b; }
		public static float EaseOut(float t, float b, float c, float d, float a, float p) { return c * (float)Math.Sin(t / d * HalfPi) + b; }
		public static float EaseInOut(float t, float b, float c, float d, float a, float p) { return -c * 0.5f * ((float)Math.Cos(Math.PI * t / d) - 1) + b; }
	}

	public static class Quad
	{
		public static float EaseIn(float t, float b, float c, float d, float a, float p) { t /= d; return c * t * t + b; }
		public static float EaseOut(float t, float b, float c, float d, float a, float p) { t /= d; return -c * t * (t - 2) + b; }
	}

	public static class Cubic
	{
		public static float EaseIn(float t, float b, float c, float d, float a, float p) { t /= d; return c * t * t * t + b; }
		public static float EaseOut(float t, float b, float c, float d, float a, float p) { t = t / d - 1; return c * (t * t * t + 1) + b; }
	}

	public static class Quint
	{
		public static float EaseIn(float t, float b, float c, float d, float a, float p) { t /= d; return c * t * t * t * t * t + b; }
	}

	public static class Expo
	{
		public static float EaseIn(float t, float b, float c, float d, float a, float p) { return t == 0 ? b : c * (float)Math.Pow(2, 10 * (t / d - 1)) + b - c * 0.001f; }
		public static float EaseOut(float t, float b, float c, float d, float a, float p) { return t == d ? b + c : c * (-(float)Math.Pow(2, -10 * t / d) + 1) + b; }
	}

	public static class Circ
	{
		public static float EaseInOut(float t, float b, float c, float d, float a, float p)
		{
			t /= d * 0.5f;
			if (t < 1) return -c * 0.5f * ((float)Math.Sqrt(1 - t * t) - 1) + b;
			t -= 2;
			return c * 0.5f * ((float)Math.Sqrt(1 - t * t) + 1) + b;
		}
	}

	public static class Elastic
	{
		const float TwoPi = (float)(Math.PI * 2);

		public static float EaseOut(float t, float b, float c, float d, float a, float p)
		{
			if (t == 0) return b;
			if ((t /= d) == 1) return b + c;
			if (p == 0) p = d * 0.3f;
			float s = Shape(c, ref a, p);
			return a * (float)Math.Pow(2, -10 * t) * (float)Math.Sin((t * d - s) * TwoPi / p) + c + b;
		}

		public static float EaseInOut(float t, float b, float c, float d, float a, float p)
		{
			if (t == 0) return b;
			if ((t /= d * 0.5f) == 2) return b + c;
			if (p == 0) p = d * (0.3f * 1.5f);
			float s = Shape(c, ref a, p);
			t -= 1;
			if (t < 0) return -0.5f * (a * (float)Math.Pow(2, 10 * t) * (float)Math.Sin((t * d - s) * TwoPi / p)) + b;
			return a * (float)Math.Pow(2, -10 * t) * (float)Math.Sin((t * d - s) * TwoPi / p) * 0.5f + c + b;
		}

		static float Shape(float c, ref float a, float p)
		{
			if (a == 0 || a < Math.Abs(c))
			{
				a = c;
				return p / 4;
			}
			return p / TwoPi * (float)Math.Asin(c / a);
		}
	}

	public static class Back
	{
		public static float EaseIn(float t, float b, float c, float d, float s, float p) { t /= d; return c * t * t * ((s + 1) * t - s) + b; }
		public static float EaseOut(float t, float b, float c, float d, float s, float p) { t = t / d - 1; return c * (t * t * ((s + 1) * t + s) + 1) + b; }

		public static float EaseInOut(float t, float b, float c, float d, float s, float p)
		{
			s *= 1.525f;
			t /= d * 0.5f;
			if (t < 1) return c * 0.5f * (t * t * ((s + 1) * t - s)) + b;
			t -= 2;
			return c * 0.5f * (t * t * ((s + 1) * t + s) + 2) + b;
		}
	}

	public static class Bounce
	{
		public static float EaseOut(float t, float b, float c, float d, float a, float p)
		{
			t /= d;
			if (t < 1 / 2.75f) return c * (7.5625f * t * t) + b;
			if (t < 2 / 2.75f) { t -= 1.5f / 2.75f; return c * (7.5625f * t * t + 0.75f) + b; }
			if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return c * (7.5625f * t * t + 0.9375f) + b; }
			t -= 2.625f / 2.75f;
			return c * (7.5625f * t * t + 0.984375f) + b;
		}
	}

	internal static class EaseMap
	{
		internal static TweenDelegate.EaseFunc Get(EaseType p_easeType)
		{
			switch (p_easeType)
			{
				case EaseType.EaseInSine: return Sine.EaseIn;
				case EaseType.EaseOutSine: return Sine.EaseOut;
				case EaseType.EaseInOutSine: return Sine.EaseInOut;
				case EaseType.EaseInQuad: return Quad.EaseIn;
				case EaseType.EaseOutQuad: return Quad.EaseOut;
				case EaseType.EaseInCubic: return Cubic.EaseIn;
				case EaseType.EaseOutCubic: return Cubic.EaseOut;
				case EaseType.EaseInQuint: return Quint.EaseIn;
				case EaseType.EaseInExpo: return Expo.EaseIn;
				case EaseType.EaseOutExpo: return Expo.EaseOut;
				case EaseType.EaseInOutCirc: return Circ.EaseInOut;
				case EaseType.EaseOutElastic: return Elastic.EaseOut;
				case EaseType.EaseInOutElastic: return Elastic.EaseInOut;
				case EaseType.EaseInBack: return Back.EaseIn;
				case EaseType.EaseOutBack: return Back.EaseOut;
				case EaseType.EaseInOutBack: return Back.EaseInOut;
				case EaseType.EaseOutBounce: return Bounce.EaseOut;
				// Any EaseType without a case above eases linearly in this stub, whereas HOTween
				// gives other types, such as EaseInOutQuad, their own equations.
				default: return Linear.EaseNone;
			}
		}

		internal static TweenDelegate.EaseFunc Get(AnimationCurve p_curve)
		{
			return (t, b, c, d, a, p) => b + c * p_curve.Evaluate(t / d);
		}
	}
}
