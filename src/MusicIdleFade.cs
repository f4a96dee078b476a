/*
 * Fades the registered music sources out after IdleSeconds pass with no reset of the idle timer,
 * and fades them back in when StartFadeInCurrentMusic is called. Update advances both the running
 * fade and the idle timer each frame. The volumes recorded as the fade-out begins serve as full
 * volume for both fades.
 */
using System.Collections.Generic;
using UnityEngine;

public class MusicIdleFade : MonoBehaviour
{
	public float IdleSeconds = 60f;
	public float FadeOutSeconds = 4f;

	private readonly List<AudioSource> sources = new List<AudioSource>();
	private readonly Dictionary<AudioSource, float> fullVolumes = new Dictionary<AudioSource, float>();
	private float idleElapsed;
	private bool fadedOut;
	private float fadeElapsed;
	private float fadeDuration;
	private bool fadingIn;

	public void Init(AudioSource music)
	{
		sources.Clear();
		fullVolumes.Clear();
		fadedOut = false;
		fadeDuration = 0f;
		AddMusicToFade(music);
		ResetIdleElapsedTime();
	}

	public void AddMusicToFade(AudioSource music)
	{
		if (music != null && !sources.Contains(music))
		{
			sources.Add(music);
		}
	}

	public void ResetIdleElapsedTime()
	{
		idleElapsed = 0f;
	}

	public void StartFadeInCurrentMusic(float seconds)
	{
		ResetIdleElapsedTime();
		if (fadedOut)
		{
			fadedOut = false;
			StartFade(true, seconds);
		}
	}

	void Update()
	{
		if (fadeDuration > 0f)
		{
			fadeElapsed += Time.deltaTime;
			float t = Mathf.Clamp01(fadeElapsed / fadeDuration);
			foreach (AudioSource source in sources)
			{
				if (source != null && fullVolumes.ContainsKey(source))
				{
					source.volume = fullVolumes[source] * (fadingIn ? t : 1f - t);
				}
			}
			if (t >= 1f)
			{
				fadeDuration = 0f;
			}
		}
		idleElapsed += Time.deltaTime;
		// fadedOut keeps the fade-out from starting again, and only StartFadeInCurrentMusic or
		// Init clears it. Sources added after this point have no recorded volume and are left
		// alone.
		if (!fadedOut && idleElapsed >= IdleSeconds)
		{
			fadedOut = true;
			fullVolumes.Clear();
			foreach (AudioSource source in sources)
			{
				if (source != null)
				{
					fullVolumes[source] = source.volume;
				}
			}
			StartFade(false, FadeOutSeconds);
		}
	}

	private void StartFade(bool fadeIn, float seconds)
	{
		fadingIn = fadeIn;
		fadeElapsed = 0f;
		// The floor keeps the division in Update from dividing by zero, and keeps fadeDuration
		// above zero, which marks a fade as running.
		fadeDuration = Mathf.Max(seconds, 0.0001f);
	}
}
