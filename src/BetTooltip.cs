/*
 * Pops up a tooltip showing either a diamond gain or a new level, one at a time. ShowType tracks
 * which one is up. Asking for the other kind first plays the close tween, then reopens with the
 * new kind when that tween finishes. Update closes the tooltip once HideAtTime passes, unless
 * ShowLevel queued a diamond display, which then runs in its place. The tweens scale RootTooltip
 * between zero and one rather than deactivating it.
 */
using UnityEngine;
using Engine;
using System;
using Holoville.HOTween;

public class BetTooltip : MonoBehaviour
{
	private enum Showing
	{
		Nothing,
		Diamonds,
		Level
	}
	
	private Showing ShowType { get; set; }
	
	public CenteredText DiamondCenteredText;
	public CenteredText LevelCenteredText;
	public Transform ScaleFrom;
	public GameObject RootTooltip;
	public tk2dTextMesh  DiamondText;
	public tk2dTextMesh  LevelText;
	
	DateTime HideAtTime { get; set; }
	
	const int ShowDurationSeconds = 3;
	
	void Awake()
	{
		ShowType = Showing.Nothing;
	}
	
	public void Hide()
	{
		// Returns when nothing is showing; otherwise clears any queued diamond display before
		// closing.
		if(ShowType == Showing.Nothing) return;

		DelayedDiamondCall = null;
		CloseAnimation(null);
	}

	Action DelayedDiamondCall = null;
	public void ShowDiamonds(double diamondAmount)
	{
		if(ShowType == Showing.Level)
		{
			DelayedDiamondCall = null;
			CloseAnimation(() => ShowDiamonds(diamondAmount));
			return;
		}
		if(ShowType == Showing.Nothing) 
		{
			ShowType = Showing.Diamonds;
			OpenAnimation();
		}
		
		// If diamonds are already showing, this call only refreshes the text and restarts the
		// timer.
		gameObject.SetActive(true);
		DiamondCenteredText.gameObject.SetActive(true);
		LevelCenteredText.gameObject.SetActive(false);
		
		DiamondText.text = "+" + Util.CreditFormat(diamondAmount);
		DiamondCenteredText.Recenter();
		
		HideAtTime = DateTime.Now + TimeSpan.FromSeconds(ShowDurationSeconds);
	}

	public void ShowLevel(int level, double diamonds)
	{
		if(ShowType == Showing.Diamonds)
		{
			CloseAnimation(() => ShowLevel(level, diamonds));
			return;
		}
		
		if(ShowType == Showing.Nothing)
		{
			ShowType = Showing.Level;
			OpenAnimation();
		}
		
		gameObject.SetActive(true);
		DiamondCenteredText.gameObject.SetActive(false);
		LevelCenteredText.gameObject.SetActive(true);
		
		LevelText.text = "Level " + level;
		LevelCenteredText.Recenter();
		
		HideAtTime = DateTime.Now + TimeSpan.FromSeconds(ShowDurationSeconds - 1); // -1 Since there's a flash afterwards
		
		// When the level time runs out, Update calls this instead of closing. ShowDiamonds then
		// sees Level, closes, and reopens with the diamonds.
		DelayedDiamondCall = () => ShowDiamonds(diamonds);
	}
	
	void Update()
	{
		if(ShowType == Showing.Nothing) return;
		if(RootTooltip == null) return;
		if(DateTime.Now >= HideAtTime)
		{
			if (DelayedDiamondCall != null)
			{
				DelayedDiamondCall();
				DelayedDiamondCall = null;
			}
			else 
			{
				CloseAnimation(null);
			}
		}
	}
		
	void OpenAnimation()
	{
		RootTooltip.transform.localScale = new Vector3(0,0,1);
		HOTween.To(RootTooltip.transform, 0.15f, new TweenParms().Prop("localScale", new Vector3(1,1,1)));
	}
	
	void CloseAnimation(Action onComplete)
	{
		var tweenParms = new TweenParms().Prop("localScale", new Vector3(0,0,1));
		if(onComplete != null) tweenParms = tweenParms.OnComplete(() => onComplete());
		
		HOTween.To(RootTooltip.transform, 0.16f, tweenParms);
		// ShowType is set at once, not when the tween ends, so Update stops at once and a queued
		// reopen starts from Nothing.
		ShowType = Showing.Nothing;
	}
}
