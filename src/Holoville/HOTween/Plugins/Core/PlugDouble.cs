using System;
using Holoville.HOTween.Core;
using UnityEngine;


namespace Holoville.HOTween.Plugins.Core
{
	/// <summary>Used to tween doubles.</summary>
	public class PlugDouble : ABSTweenPlugin
	{
		internal static Type[] validPropTypes = new Type[]{typeof(double), typeof(int)};
		internal static Type[] validValueTypes = new Type[]{typeof(double)};

		double typedStartVal;
		double typedEndVal;
		double changeVal; // Used to store endVal-startVal, to avoid calculating it multiple times.
		
		#region Constructors

		/// <summary>
		/// Creates a new plugin.
		/// EaseType set to Linear (no easing), isRelative to FALSE.
		/// </summary>
		/// <param name="p_endVal">Value to tween to</param>
		public PlugDouble(double p_endVal) : base(p_endVal, false) {}
		
		/// <summary>
		/// Creates a new plugin.
		/// EaseType set to the one specified, isRelative to FALSE.
		/// </summary>
		/// <param name="p_endVal">Value to tween to</param>
		/// <param name="p_easeType">The type of easing to use</param>
		public PlugDouble(double p_endVal, EaseType p_easeType) : base(p_endVal, p_easeType, false) {}
		
		/// <summary>
		/// Creates a new plugin.
		/// EaseType set to Linear (no easing).
		/// </summary>
		/// <param name="p_endVal">Value to tween to</param>
		/// <param name="p_isRelative">If TRUE the value will be set as a
		/// relative value instead of absolute.
		/// Set it to FALSE if you're using this and want
		/// to convert an absolute value to a relative one when
		/// using tweens like From Property or From */
		public PlugDouble(double p_endVal, bool p_isRelative) : base(p_endVal, p_isRelative) {}
		
		/// <summary>
		/// Creates a new plugin.
		/// </summary>
		/// <param name="p_endVal">Value to tween to</param>
		/// <param name="p_easeType">The type of easing to use</param>
		/// <param name="p_isRelative">If TRUE the value will be set as a
		/// relative value instead of absolute.
		/// Set it to FALSE if you're using this and want
		/// to convert an absolute value to a relative one when
		/// using tweens like From Property or From */
		public PlugDouble(double p_endVal, EaseType p_easeType, bool p_isRelative) : base(p_endVal, p_easeType, p_isRelative) {}
		
		/// <summary>
		/// Creates a new plugin.
		/// </summary>
		/// <param name="p_endVal">Value to tween to</param>
		/// <param name="p_easeAnimCurve">The AnimationCurve to use for easing</param>
		/// <param name="p_isRelative">If TRUE the value will be set as a
		/// relative value instead of absolute.
		/// Set it to FALSE if you're using this and want
		/// to convert an absolute value to a relative one when
		/// using tweens like From Property or From */
		public PlugDouble(double p_endVal, AnimationCurve p_easeAnimCurve, bool p_isRelative) : base(p_endVal, p_easeAnimCurve, p_isRelative) {}

		#endregion

		#region Properties
		
		protected override object startVal {
			get { return _startVal; }
			set
			{
				// With From and a relative value, the given value is an offset from the end, so
				// the start is end + offset. Example: end 10, value -4 gives a start of 6.
				// typedEndVal must already be set when this runs.
				if (tweenObj.isFrom && isRelative) {
					// When using From, if value is relative
					// it means that it was inverted by HOTween. Same for endVal
					_startVal = (typedStartVal = typedEndVal + Convert.ToDouble(value));
				} else {
					_startVal = (typedStartVal = Convert.ToDouble(value));
				}
			}
		}
		protected override object endVal {
			get { return _endVal; }
			set { _endVal = (typedEndVal = Convert.ToDouble(value)); }
		}
		
		#endregion
		
		#region Methods

		/// <summary>
		/// Called by TweenAnimation.Update,
		/// calculates and return the speed based duration of this tween.<para/>
		/// We can use changeVal because it's always called after SetChangeVal.<para/>
		/// </summary>
		protected override float GetSpeedBasedDuration(float p_speed)
		{
			// changeVal is negative when tweening downward, so the sign is dropped. Example:
			// changeVal -20 at speed 5 gives 4. A speed of zero is not guarded and gives an
			// infinite or NaN duration.
			float duration = (float)changeVal / p_speed;
			if (duration < 0) duration = -duration;
			return duration;
		}

		protected override void SetChangeVal()
		{
			// For a plain relative tween the end value already holds the delta. Example: start 3
			// with a relative end of 5 gives a change of 5 and a finish at 8. Otherwise the change
			// is end minus start.
			if (isRelative && !tweenObj.isFrom) changeVal = typedEndVal;
			else changeVal = typedEndVal - typedStartVal;
		}

		protected override void SetIncremental(int p_diffIncr)
		{
			// Each increment moves the start by one whole change. Example: change 5 with
			// p_diffIncr 2 adds 10, and a negative diff moves it back.
			typedStartVal += changeVal * (double)p_diffIncr;
		}

		protected override void SetIncrementalRestart()
		{
			double prevStartVal = typedStartVal;
			// This assigns through the startVal property, so its setter refreshes typedStartVal,
			// including the From plus relative offset rule.
			startVal = GetValue();
			double startValDiff = typedStartVal - prevStartVal;
			typedEndVal = typedStartVal + startValDiff;
		}

		// Update is always called by the Tweener even if it's a complete or rewinded call,
		// to allow plugins to correctly set such values if needed (complete or rewind value, for example)
		protected override void DoUpdate(float p_totElapsed)
		{
			// Start and change are passed to the ease as floats. The ease returns a position
			// between start and start + change across _duration.
			SetValue((double)ease(p_totElapsed, (float)typedStartVal, (float)changeVal, _duration, tweenObj.easeOvershootOrAmplitude, tweenObj.easePeriod));
		}

		#endregion
	}
}
