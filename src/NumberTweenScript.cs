/*
 * Animates a number on a tk2d text mesh. Tween sets Value to the start value and has HOTween drive
 * the Value property linearly to the target. Each set re-renders the text through the format
 * string with credit formatting. Init looks up the text mesh once and disables the component if
 * there is none.
 */
using Holoville.HOTween;
using Holoville.HOTween.Core;
using Holoville.HOTween.Plugins.Core;

using UnityEngine;

public class NumberTweenScript : MonoBehaviour
{
	private double internalValue;
	
	private string TextFormat { get; set; }
	public tk2dTextMesh TextMesh { get; set; }
	
	public double Value
	{
		get
		{
			return internalValue;
		}
		set
		{
			internalValue = value;
			// Until Tween supplies a format, setting Value only stores the number.
			if ( TextMesh != null && TextFormat != null )
			{
				TextMesh.text = string.Format( TextFormat, Util.CreditFormat( internalValue, false, false, Util.DecimalFormat.NoDecimals ) );
			}
		}
	}
	
	// Use this for initialization
	void Start( )
	{
		Init();
	}
	
	void Init( )
	{
		if (TextMesh != null)
		{
			return;
		}
		
		TextMesh = GetComponent<tk2dTextMesh>();
		if ( TextMesh == null )
		{
			enabled = false;
		}
		else if ( !enabled )
		{
			enabled = true;
		}
	}

	public Tweener Tween( double from, double to, float duration, string format = null, float delay = 0, TweenDelegate.TweenCallback callback = null )
	{
		Init();
		if ( format == null ) format = "{0}";
		TextFormat = format;
		
		var tweenParams = new TweenParms()
			.Prop("Value", new PlugDouble(to))
			.Ease(EaseType.Linear);
		
		if (delay != 0)
		{
			tweenParams.Delay(delay);
		}
		
		if (callback != null)
		{
			tweenParams.OnComplete(callback);
		}
		
		Value = from;
		return HOTween.To(this, duration, tweenParams);
	}
}
