/*
 * Loops a tk2d animator through random Swim and Turn clips at a frame rate picked per instance,
 * and mirrors the sprite left to right each time a Turn clip finishes. Start caches the sprite,
 * the animator and both clips and hooks AnimationComplete, which then picks every following clip.
 */
using System;
using UnityEngine;

public class RandomSwimming : MonoBehaviour
{
	private void Start()
	{
		this.fps = UnityEngine.Random.Range(15f, 40f);
		this.sprite = base.GetComponent<tk2dSprite>();
		this.tk2DSpriteAnimation = base.GetComponent<tk2dSpriteAnimator>();
		this.tk2DSpriteAnimation.AnimationCompleted = new Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip>(this.AnimationComplete);
		this.swimClip = this.tk2DSpriteAnimation.Library.GetClipByName("Swim");
		this.turnClip = this.tk2DSpriteAnimation.Library.GetClipByName("Turn");
		// A random start time between 0 and 1 keeps copies of this object out of step.
		this.tk2DSpriteAnimation.Play(this.swimClip, UnityEngine.Random.Range(0f, 1f), this.fps);
	}

	private void AnimationComplete(tk2dSpriteAnimator caller, tk2dSpriteAnimationClip clip)
	{
		if (clip.name == "Turn")
		{
			this.direction = !this.direction;
			// Negating only the x scale mirrors the sprite horizontally, so each finished turn
			// flips it to the other side.
			this.sprite.scale = new Vector3(-this.sprite.scale.x, this.sprite.scale.y, this.sprite.scale.z);
			this.tk2DSpriteAnimation.Play(this.swimClip, 0f, this.fps);
		}
		else
		{
			// Range(0, 4) yields 0 to 3, so Swim follows three times in four and Turn once in
			// four.
			this.tk2DSpriteAnimation.Play((UnityEngine.Random.Range(0, 4) < 3) ? this.swimClip : this.turnClip, 0f, this.fps);
		}
	}

	private bool direction;

	private tk2dSpriteAnimator tk2DSpriteAnimation;

	private tk2dSprite sprite;

	private tk2dSpriteAnimationClip swimClip;

	private tk2dSpriteAnimationClip turnClip;

	private float fps = 30f;
}
