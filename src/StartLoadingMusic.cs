/*
 * Init step that loops the loading music and reports completion at once, even when no music plays;
 * FadeLoadingMusic later tweens that music to silence and then kills its source.
 */
using System;
using Holoville.HOTween;
using UnityEngine;

public class StartLoadingMusic : IInitStep
{
	private const string ClipPath = "Audio/LoadingMusic";

	public static bool HasLoadingMusic { get; private set; }

	private AudioSource music;

	public string Name
	{
		get { return "StartLoadingMusic"; }
	}

	public void Execute(Action onComplete, Action<Exception> onFailed)
	{
		Play();
		onComplete();
	}

	private void Play()
	{
		AudioClip clip = Resources.Load<AudioClip>(ClipPath);
		// Any of these leaves music null, so a later fade does nothing.
		if (clip == null || UserManager.Instance.User.MuteMusic || SlotsAudioManager.Instance == null)
		{
			return;
		}
		music = SlotsAudioManager.Instance.Loop(clip);
		HasLoadingMusic = music != null;
	}

	public void FadeLoadingMusic(float seconds)
	{
		if (music == null)
		{
			return;
		}
		AudioSource fading = music;
		// Cleared before the tween starts so a second fade call returns early.
		music = null;
		HOTween.To(fading, seconds, new TweenParms().Prop("volume", 0f).OnComplete(() => SlotsAudioManager.Instance.KillAudioSource(fading)));
	}
}
