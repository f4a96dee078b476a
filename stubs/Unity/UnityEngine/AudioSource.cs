// Stand-in for UnityEngine: AudioSource, which keeps its clip, volume and play state over the frame loop's time and plays nothing.
using UnityEngine.Audio;

namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		float startTime = -1f;
		float pausedAt = -1f;

		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public AudioMixerGroup outputAudioMixerGroup;

		float Elapsed
		{
			get { return ((pausedAt >= 0f ? pausedAt : Time.time) - startTime) * Mathf.Abs(pitch); }
		}

		public bool isPlaying
		{
			get { return startTime >= 0f && pausedAt < 0f && clip != null && (loop || Elapsed < clip.length); }
		}

		public float time
		{
			get
			{
				if (startTime < 0f || clip == null || clip.length <= 0f)
				{
					return 0f;
				}
				return loop ? Elapsed % clip.length : Mathf.Min(Elapsed, clip.length);
			}
			set
			{
				if (startTime >= 0f)
				{
					startTime = (pausedAt >= 0f ? pausedAt : Time.time) - value / Mathf.Max(Mathf.Abs(pitch), 0.0001f);
				}
			}
		}

		/// <summary>
		/// Only records the start time against Time.time; no sound plays, unlike Unity, which
		/// outputs the clip.
		/// </summary>
		public void Play()
		{
			startTime = Time.time;
			pausedAt = -1f;
		}

		public void PlayDelayed(float delay)
		{
			startTime = Time.time + delay;
			pausedAt = -1f;
		}

		public void Stop()
		{
			startTime = -1f;
			pausedAt = -1f;
		}

		public void Pause()
		{
			if (isPlaying)
			{
				pausedAt = Time.time;
			}
		}
	}
}
