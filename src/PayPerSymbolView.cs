/*
 * Drives the progress bar and multiplier text for a pay-per-symbol payout. SetConfig resets the
 * bar, and AnimateToState moves it as the match state grows. When the state's percentage wraps
 * past a tier, the bar fills to full, the multiplier text pops, and the bar restarts. Start caches
 * the backing width that all fill widths are scaled from, so widths computed before Start has run
 * are zero.
 */
using System;
using UnityEngine;
using Collapsing;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using Holoville.HOTween.Plugins;

public class PayPerSymbolView : MonoBehaviour, IPayoutScalarView
{
	public tk2dTextMesh TextTarget;
	public tk2dSlicedSprite BackingSprite;
	public tk2dSlicedSprite FillSprite;
	public tk2dSlicedSprite GlowSprite;
	public Transform FlyPosition;
	public GameObject ProgressBar;
	
	public float AnimateSeconds = 0.4f;
	
	public Action<string, bool> NotifyEvent {get;set;}
	/// <summary>
	/// The full backing width, captured in Start. A fill percentage of p becomes a width of Width *
	/// p.
	/// </summary>
	private float Width;
	
	private PayPerSymbolConfig Config {get;set;}
	
	private int LastState {get;set;}
	
	private int Increment {get;set;}
	
	private void Start()
	{		 
		bool error = false;
		if(BackingSprite == null)
		{
			Debug.LogError("BackingSprite not set");
			error = true;
		}
		
		if(FillSprite == null)
		{
			Debug.LogError("FillSprite not set");
			error = true;
		}
		
		// The view disables itself instead of running without the required sprites, which every
		// fill method dereferences.
		if(error)
		{
			gameObject.SetActive(false);
		}
		else
		{
			Width = BackingSprite.dimensions.x;
			
			if(GlowSprite != null)
			{
				GlowSprite.gameObject.SetActive(false);
			}
		}
	}
	
	private void SetText(string text)
	{
		if(TextTarget != null)
		{
			TextTarget.text = text;
		}
	}
	
	private void SetPercent(float percent)
	{
		var dimensions = FillSprite.dimensions;
		// Only the x dimension changes. For example, a Width of 200 with 0.05 gives a 10-unit
		// sliver, which is the empty-bar look used on reset.
		dimensions.x = Width * percent; 
		
		FillSprite.dimensions = dimensions;
		
		if(GlowSprite != null)
		{
			GlowSprite.dimensions = dimensions;
		}
	}
	
	/// <summary>
	/// The fill tween is linear. When the glow sprite exists it follows the same width and also
	/// fades in, holds, and fades out. With 0.4 s that is 0.06 s in, 0.14 s held, and 0.2 s out,
	/// after which the glow is hidden.
	/// </summary>
	private void AnimateTo(float percent, TweenDelegate.TweenCallback complete = null)
	{
		var parms = new TweenParms().Prop("dimensions", new Vector2(Width * percent, FillSprite.dimensions.y));
		parms.Ease(EaseType.Linear);
		
		if(complete != null)
		{
			parms.OnComplete(complete);
		}
		
		HOTween.To(FillSprite, AnimateSeconds, parms);
		
		if(GlowSprite != null)
		{
			HOTween.To(GlowSprite, AnimateSeconds, new TweenParms().Prop("dimensions", new Vector2(Width * percent, FillSprite.dimensions.y)).Ease(EaseType.Linear));
			
			var color = GlowSprite.color;
			color.a = 0;
			
			GlowSprite.color = color;
			
			GlowSprite.gameObject.SetActive(true);
			var sequence = new Sequence();
			
			color.a = 1;
			sequence.Append(HOTween.To(GlowSprite, AnimateSeconds * 0.15f, new TweenParms().Prop("color", color)));
			sequence.AppendInterval(AnimateSeconds * (1 - 0.15f - 0.5f));
			
			color.a = 0;
			sequence.Append(HOTween.To(GlowSprite, AnimateSeconds * 0.5f, new TweenParms().Prop("color", color)));
			
			sequence.AppendCallback(delegate() {
				GlowSprite.gameObject.SetActive(false);
			});
			
			sequence.Play();
		}
	}

	private void PopMultiplier(string newText)
	{
		if(TextTarget == null)
		{
			return;
		}

		// The event is raised before the animation starts, not when the text changes.
		FireEvent("multiplier");
		
		var sequence = new Sequence();
		
		// The text is replaced at the peak of the 1.3x scale-up, so the swap is hidden inside the
		// pop. The scale then returns to 1.
		sequence.Append(HOTween.To(TextTarget.transform, 0.2f, new TweenParms()
			.Prop("localScale", new Vector3(1.3f, 1.3f, 1f))
			.Ease(EaseType.EaseOutQuad)));
		
		sequence.AppendCallback(delegate() {
			SetText(newText);
		});
		
		sequence.Append(HOTween.To(TextTarget.transform, 0.2f, new TweenParms()
			.Prop("localScale", new Vector3(1, 1f, 1f))
			.Ease(EaseType.EaseInQuad)));
		
		sequence.Play();
	}

	public void SetConfig(object config)
	{
		// A config of any other type is logged and ignored, and the previous Config and bar state
		// stay in place.
		if (config is PayPerSymbolConfig)
		{
			Config = config as PayPerSymbolConfig;
			LastState = 0;
			SetPercent(0.05f);
			Increment = 0;
			SetText((1).ToString());
		}
		else
		{
			Debug.LogError("Game View contains a PayPerSymbolView but the game balance does not");
		}
	}
	
	public void AnimateToState(int state)
	{
		if(Config == null)
		{
			return;
		}
		
		// Any positive state briefly pulses the whole bar, even when the fill does not change.
		if(state > 0)
		{
			var sequence = new Sequence();
			sequence.Append(HOTween.To(ProgressBar.transform, 0.1f, new TweenParms().Prop("localScale", new Vector3(1.05f, 1.2f, 1))));
			sequence.Append(HOTween.To(ProgressBar.transform, 0.2f, new TweenParms().Prop("localScale", new Vector3(1, 1, 1)).Ease(EaseType.EaseOutExpo)));
			sequence.Play();
		}
		
		if(state > LastState)
		{
			var percentBeforeState = Config.GetPercentThroughConfig(LastState);
			var percentThroughCurrentState = Config.GetPercentThroughConfig(state);
			var targetMultiplier = Config.GetScoreForMatches(state);
			
			// If the new percentage is not past the old one, the state is taken to have crossed
			// into the next tier. For example, going from 0.8 to 0.2 fills to 1, pops the
			// multiplier, resets to 0.05, and then animates to 0.2. A new percentage of exactly 0
			// pulses the bar instead.
			if(percentThroughCurrentState <= percentBeforeState)
			{
				AnimateTo(1f, delegate()
				{
					PopMultiplier(targetMultiplier.ToString());
					
					SetPercent(0.05f);
					
					
					if(percentThroughCurrentState > 0)
					{
						AnimateTo(percentThroughCurrentState);
					}
					else
					{
						var localScale = ProgressBar.transform.localScale;
						localScale.x = 1.05f;
						localScale.y = 1.2f;
						ProgressBar.transform.localScale = localScale;
						
						HOTween.To(ProgressBar.transform, 0.3f, new TweenParms().Prop("localScale", new Vector3(1, 1, 1)).Ease(EaseType.Linear));
					}
				});
			}
			else
			{
				SetText(targetMultiplier.ToString());
				
				AnimateTo(percentThroughCurrentState);
			}
			
			// LastState is updated at once, while the wrap animation may still be running.
			LastState = state;
		}
		else if(state == 0)
		{
			SetText((1).ToString());
			SetPercent(0.05f);
			LastState = 0;
		}
	}
	
	/// <summary>
	/// Returns the first tier whose Matches exceeds the state, and otherwise the last tier. For
	/// example, with Matches 3, 6, 9 and state 4 it returns the 6 tier; state 9 falls through to
	/// the last tier.
	/// </summary>
	private PayPerSymbolConfig.PayConfig GetPayConfigForState(int state)
	{
		foreach (PayPerSymbolConfig.PayConfig config in Config.PayHierarchy)
		{
			if (config.Matches > state)
			{
				return config;
			}
		}
		
		return Config.PayHierarchy[Config.PayHierarchy.Length - 1];
	}

	public Vector3 GetFlyPosition()
	{
		if(FlyPosition != null)
		{
			return FlyPosition.position;
		}
		else
		{
			// Without a FlyPosition, the backing sprite's position is used.
			return BackingSprite.transform.position;
		}
	}

	private void FireEvent(string name, bool start = true)
	{
		if(NotifyEvent != null)
		{
			NotifyEvent(name, start);
		}
	}
}
