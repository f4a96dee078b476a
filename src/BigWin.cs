/*
 * Plays the big-win banner sequence over WinningText. FireBigWin logs a heartbeat stat and starts
 * the BigWinAnimation coroutine. The coroutine drops the Big banner (or FiveOfAKind), and for mega
 * and epic wins later swaps it for Mega and then Epic. Each drop pulses and flashes the winning
 * number and runs the hit action. Timings are split so that the last banner finishes clearing at
 * AnimTime seconds. CancelBigWin stops the coroutine and hides every banner.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;

/// <summary>
/// Not and DoubleExp fall to the default branches of both switches, so they log no stat and clear
/// no banner.
/// </summary>
public enum BigWinType
{
	BigWin,
	MegaWin,
	EpicWin,
	FiveOfAKind,
	Not = -1,
	DoubleExp = -2
}

public class BigWin : MonoBehaviour
{
	public tk2dSprite Big;
	public tk2dSprite Epic;
	public tk2dSprite Mega;
	public tk2dSprite FiveOfAKind;
	public tk2dTextMesh WinningText;

	public event Action OnShakeScreen;
	public event Action<float> OnMusicPlayed;
	
	public List<AudioClip> BigAudio;
	public List<AudioClip> MegaAudio;
	public List<AudioClip> EpicAudio;
	public List<AudioClip> FiveOfAKindAudio;

	public BigWinType WinType;
	public float AnimTime;

	public GameObject BigWinExplosion;

	private float winningTextFlash;

	public event Action OnAnimationHit;

	private Action ActionOnHit;
	
	/// <summary>
	/// Places the sprite transparent at y 450, then over 0.25 s drops it to 330 while fading it in.
	/// At landing (0.25 s) the number swells to scale 25 and settles back to 20 by 0.625 s, while
	/// its flash rises to 0.5 and returns to 0; the hit action also runs at landing.
	/// </summary>
	public void DropSpriteAndFlashNumbers(tk2dSprite toDrop, Action actionOnHit)
	{
		toDrop.gameObject.SetActive(true);
		toDrop.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
		toDrop.transform.localScale = new Vector3(1f, 1f, 1f);
		toDrop.transform.localPosition = new Vector3(0f, 450f, 0f);
		
		Sequence seq = new Sequence();
		seq.Insert(0.25f, HOTween.To(WinningText, 0.125f,new TweenParms().Prop("scale", new Vector3(25f, 25f, 25f)).Ease (EaseType.EaseOutQuad)));
		seq.Insert(0.375f, HOTween.To(WinningText, 0.25f, new TweenParms().Prop("scale", new Vector3(20f, 20f ,20f)).Ease(EaseType.EaseInQuad)));
		seq.Insert (0, HOTween.To(toDrop.transform, 0.25f, new TweenParms().Prop("localPosition", new Vector3(0, 330, 0)).Ease(EaseType.Linear)));
		seq.Insert (0, HOTween.To(toDrop, 0.25f, new TweenParms().Prop("color", Color.white).Ease(EaseType.Linear)));
		seq.Insert(0.25f, HOTween.To(this, 0.125f, new TweenParms().Prop("WinningTextFlash", 0.5f).Ease(EaseType.EaseOutQuad)));
		seq.Insert(0.375f, HOTween.To(this, 0.25f, new TweenParms().Prop("WinningTextFlash", 0).Ease(EaseType.EaseInQuad)));
		if (actionOnHit != null)
		{
			seq.InsertCallback(0.25f, () => { actionOnHit(); });
		}
		seq.Play();
		
	}
	
	public void ClearSprite(tk2dSprite toClear)
	{
		HOTween.To(toClear, 0.5f, new TweenParms().Prop("color", new Color(1f, 1f, 1f, 0f)).OnComplete(() => { toClear.gameObject.SetActive(false); } ));
		HOTween.To(toClear.transform, 0.5f, new TweenParms().Prop("localScale", new Vector3(0.1f, 0.1f, 0.1f)));
		HOTween.To(toClear.transform, 0.5f, new TweenParms().Prop("localPosition", new Vector3(120f, 50f, 0f)));
	}
	
	
	/// <summary>
	/// HOTween tweens this property by the name "WinningTextFlash" in both sequences, so renaming
	/// it breaks them. Each set pushes the value into the text material's _Amount float.
	/// </summary>
	public float WinningTextFlash
	{
		get
		{
			return this.winningTextFlash;
		}
		
		set
		{
			this.winningTextFlash = value;
			WinningText.GetComponent<Renderer>().material.SetFloat("_Amount", value);
		}
	}
	
	public void FireBigWin(float time, BigWinType type, Action actionOnHit)
	{
		switch(type)
		{
		case BigWinType.BigWin:
			StatsManager.Instance.AppendHeartbeatStatsData("BigWin", string.Empty, 1);
			break;
		case BigWinType.MegaWin:
			StatsManager.Instance.AppendHeartbeatStatsData("MegaWin", string.Empty, 1);
			break;
		case BigWinType.EpicWin:
			StatsManager.Instance.AppendHeartbeatStatsData("EpicWin", string.Empty, 1);
			break;
		case BigWinType.FiveOfAKind:
			StatsManager.Instance.AppendHeartbeatStatsData("5OfAKind", string.Empty, 1);
			break;
		default: 
			break;
		}
		
		WinType = type;
		AnimTime = time;
		ActionOnHit = actionOnHit;
		
		// Started by name so that CancelBigWin can stop it with StopCoroutine(string), which only
		// stops coroutines started that way.
		StartCoroutine ("BigWinAnimation");
	}
	
	public IEnumerator BigWinAnimation()
	{
		float timePassed = 0f;
		float travelTime = 0.25f;
		
		List<tk2dSprite> sprites = new List<tk2dSprite>(){Big, Epic, Mega, FiveOfAKind};
		foreach(tk2dSprite sprite in sprites)
		{
			sprite.color = new Color(1,1,1,1);
			sprite.gameObject.SetActive(false);
		}
		
		if(WinType == BigWinType.FiveOfAKind)
		{
			SlotsAudioManager.Instance.PlayFromSet(FiveOfAKindAudio);
			DropSpriteAndFlashNumbers(FiveOfAKind, ActionOnHit);
		}
		else
		{
			DropSpriteAndFlashNumbers(Big, ActionOnHit);
			SlotsAudioManager.Instance.PlayFromSet(BigAudio);

			if(WinType == BigWinType.MegaWin || WinType == BigWinType.EpicWin)
			{
				AudioClip rollup = Resources.Load("Audio/CreditRoll_MusicLoop") as AudioClip;
				// The returned length is passed on to OnMusicPlayed listeners.
				float length = SlotsAudioManager.Instance.Play(rollup, 1, 0.0f, (AnimTime - 1.0f));

				if (OnMusicPlayed != null)
				{
					OnMusicPlayed(length);
				}

				// For example, a mega win with AnimTime 8 waits 8/2 - 0.5 = 3.5 s before Mega
				// drops. The final wait is then 8 - 1 - 3.5 = 3.5 s, so the closing flash and the
				// half-second clear tween end at 8 s.
				float baseTime = 0f;

				if(WinType == BigWinType.MegaWin)
				{
					baseTime = (this.AnimTime / 2.0f) - (travelTime * 2.0f);
				}
				else
				{
					baseTime = (this.AnimTime / 3.0f) - (travelTime * 2.0f);
				}
				
				yield return new WaitForSeconds(baseTime);
					
				timePassed += baseTime;

				ClearSprite(Big);
				
				DropSpriteAndFlashNumbers(Mega, ActionOnHit);
				SlotsAudioManager.Instance.PlayFromSet(MegaAudio);
			}
			
			if(WinType == BigWinType.EpicWin)
			{
				// An epic win splits AnimTime into thirds: for 9 s, Mega drops at 2.5 s and Epic
				// at 5 s, leaving a 3 s final wait.
				float baseTime = (this.AnimTime / 3.0f) - (travelTime * 2.0f);
				yield return new WaitForSeconds(baseTime);
					
				timePassed += baseTime;

				ClearSprite(Mega);
				
				DropSpriteAndFlashNumbers(Epic, ActionOnHit);
				SlotsAudioManager.Instance.PlayFromSet(EpicAudio);				
			}
		}
		
		// Subtracts the closing flash wait and the clear tween (0.5 s each), plus the time already
		// spent on banner swaps.
		yield return new WaitForSeconds(this.AnimTime - 0.5f - 0.5f - timePassed);
		
		Sequence seq2 = new Sequence();
		seq2.Insert(0f, HOTween.To(this, 0.125f, new TweenParms().Prop("WinningTextFlash", 0.5f).Ease (EaseType.EaseOutQuad)));
		seq2.Insert(0.125f, HOTween.To(this, 0.25f, new TweenParms().Prop("WinningTextFlash", 0).Ease(EaseType.EaseInQuad)));
		seq2.Play();
		
		yield return new WaitForSeconds (0.5f);
		
		ClearSprites();
	}
	
	public void ClearSprites()
	{
		switch(WinType)
		{
		case BigWinType.FiveOfAKind:
			ClearSprite (FiveOfAKind);
			break;
		case BigWinType.BigWin:
			ClearSprite(Big);
			break;
		case BigWinType.MegaWin:
			ClearSprite(Mega);
			break;
		case BigWinType.EpicWin:
			ClearSprite(Epic);
			break;
		default: 
			break;
		}
	}

	public void RaiseShake()
	{
		if (OnShakeScreen != null)
		{
			OnShakeScreen();
		}
	}
	
	public void CancelBigWin()
	{
		// Resets the banners to opaque white and hidden, as BigWinAnimation does when it starts.
		StopCoroutine ("BigWinAnimation");
		List<tk2dSprite> sprites = new List<tk2dSprite>(){Big, Epic, Mega, FiveOfAKind};
		foreach(tk2dSprite sprite in sprites)
		{
			sprite.color = new Color(1,1,1,1);
			sprite.gameObject.SetActive(false);
		}
	}
}
