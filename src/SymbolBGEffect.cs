/*
 * Plays a named sprite animation that fades in over 0.2 seconds, holds, then fades out and
 * deactivates the object. When direction is false, the sprite is flipped vertically. The sequence
 * is kept so that CancelAnimation can stop it and run a short fade-out instead.
 */
using System;
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;

public class SymbolBGEffect : MonoBehaviour {
	public tk2dSpriteAnimator Animation;
	Sequence Seq;

	public void Display(float length, bool direction, string animation, float startDelay=0) {
		if(string.IsNullOrEmpty(animation))
			return;
		
		Single displayDuration = 0.2f;
		
		gameObject.SetActive(true);
		Animation.Play(animation);
		
		tk2dSprite s = GetComponentInChildren<tk2dSprite>();
		if(direction)
			s.scale = new Vector3(1, 1, 1);
		else
			s.scale = new Vector3(1, -1, 1);
		// Starts fully transparent so the first tween fades it in.
		s.color = new Color(1, 1, 1, 0);
		
		Seq = new Sequence();
		if(startDelay > 0)
			Seq.AppendInterval(startDelay);
		Seq.Append(HOTween.To(s, displayDuration, new TweenParms().Prop("color", new Color(1, 1, 1, 1))));
		// The hold takes whatever is left after both fades; for example, a length of 1 gives a
		// hold of 0.6 seconds.
		Seq.AppendInterval(length - (displayDuration*2));
		Seq.Append(HOTween.To(s, displayDuration, new TweenParms().Prop("color", new Color(1, 1, 1, 0)).OnComplete(() => gameObject.SetActive(false))));
		Seq.Play();
	}

	public void CancelAnimation () {
		if(Seq != null)
			Seq.Kill();
		HOTween.To(Animation.GetComponent<tk2dSprite>(), 0.1f, new TweenParms().Prop("color", new Color(1, 1, 1, 0)).OnComplete(() => gameObject.SetActive(false)));
	}

	void OnDestroy() {
		Animation = null;
	}
}
