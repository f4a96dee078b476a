/*
 * Plays an endless random sequence of the animator's Swim and Turn clips at a frame rate picked
 * per instance. Start hooks AnimationComplete, which picks each following clip.
 */
using System;
using UnityEngine;

public class RandomFlying : MonoBehaviour
{
	private void Start()
	{
		this.fps = UnityEngine.Random.Range(15f, 40f);
		this.tk2dAnimation = base.GetComponent<tk2dSpriteAnimator>();
		this.tk2dAnimation.AnimationCompleted = new Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip>(this.AnimationComplete);
		this.swimClip = this.tk2dAnimation.Library.GetClipByName("Swim");
		this.turnClip = this.tk2dAnimation.Library.GetClipByName("Turn");
		// Starting at a random time between 0 and 1 keeps several copies from animating in step.
		this.tk2dAnimation.Play(this.swimClip, UnityEngine.Random.Range(0f, 1f), this.fps);
	}

	private void AnimationComplete(tk2dSpriteAnimator caller, tk2dSpriteAnimationClip clip)
	{
		if (clip.name == "Turn")
		{
			this.direction = !this.direction;
			this.tk2dAnimation.Play(this.swimClip, 0f, this.fps);
		}
		else
		{
			// Range(0, 4) returns 0 to 3, so another Swim follows three times in four and a Turn
			// once in four.
			this.tk2dAnimation.Play((UnityEngine.Random.Range(0, 4) < 3) ? this.swimClip : this.turnClip, 0f, this.fps);
		}
	}

	private bool direction;

	private tk2dSpriteAnimator tk2dAnimation;

	private tk2dSpriteAnimationClip swimClip;

	private tk2dSpriteAnimationClip turnClip;

	private float fps = 30f;
}
