// Stand-in for 2D Toolkit: plays a clip of its library over the frames, setting the sprite beside it; a Once clip ends after its frames at its fps.
using System;
using UnityEngine;

public class tk2dSpriteAnimator : MonoBehaviour
{
	[SerializeField]
	private tk2dSpriteAnimation library;
	public Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip> AnimationCompleted;

	private tk2dSpriteAnimationClip currentClip;
	private float clipTime;
	private float clipFps;
	private bool playing;

	public tk2dSpriteAnimation Library
	{
		get { return library; }
		set { library = value; }
	}

	public void Play(string name)
	{
		tk2dSpriteAnimationClip clip = library != null ? library.GetClipByName(name) : null;
		if (clip == null)
		{
			Debug.LogWarning("tk2dSpriteAnimator: no clip named " + name);
			return;
		}
		Play(clip, 0f, clip.fps);
	}

	// clipStartTime is in seconds into the clip; overrideFps replaces the clip's frame rate.
	public void Play(tk2dSpriteAnimationClip clip, float clipStartTime, float overrideFps)
	{
		if (clip == null)
		{
			return;
		}
		currentClip = clip;
		clipFps = overrideFps > 0f ? overrideFps : clip.fps;
		clipTime = clipStartTime * clipFps;
		playing = true;
		ShowFrame();
	}

	void Update()
	{
		if (!playing || currentClip == null)
		{
			return;
		}
		clipTime += Time.deltaTime * clipFps;
		int count = currentClip.frames.Length;
		if (currentClip.wrapMode == tk2dSpriteAnimationClip.WrapMode.Once && clipTime >= count)
		{
			clipTime = count;
			playing = false;
			ShowFrame();
			if (AnimationCompleted != null)
			{
				AnimationCompleted(this, currentClip);
			}
			return;
		}
		if (currentClip.wrapMode == tk2dSpriteAnimationClip.WrapMode.Loop && count > 0)
		{
			clipTime %= count;
		}
		ShowFrame();
	}

	private void ShowFrame()
	{
		int count = currentClip.frames.Length;
		if (count == 0)
		{
			return;
		}
		int frame = (int)clipTime;
		if (currentClip.wrapMode == tk2dSpriteAnimationClip.WrapMode.Loop)
		{
			frame %= count;
		}
		frame = Mathf.Clamp(frame, 0, count - 1);
		tk2dSpriteAnimationFrame f = currentClip.frames[frame];
		tk2dBaseSprite sprite = GetComponent<tk2dBaseSprite>();
		if (sprite != null && f != null)
		{
			sprite.SetSprite(f.spriteCollection != null ? f.spriteCollection : sprite.Collection, f.spriteId);
		}
	}
}
