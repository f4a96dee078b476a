/*
 * A singleton, found in the scene or created on first use, that plays each clip on a child object
 * with its own AudioSource routed to a mixer group. One-shot sources destroy themselves after the
 * clip's remaining length, and looping ones last until KillAudioSource or Stop. Groups and
 * snapshots come from the override mixer when one is set, else from Mixer, and destroyed entries
 * are pruned from the source list whenever a source is added.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

public class SlotsAudioManager : MonoBehaviour
{
	private static SlotsAudioManager s_instance;

	public AudioMixer Mixer;

	private AudioMixer m_overrideMixer;
	private readonly List<AudioSource> m_sources = new List<AudioSource>();

	public static SlotsAudioManager Instance
	{
		get
		{
			// Unity's null check also catches a destroyed instance, so a destroyed manager is
			// looked up again or rebuilt.
			if (s_instance == null)
			{
				s_instance = FindObjectOfType<SlotsAudioManager>();
			}
			if (s_instance == null)
			{
				GameObject go = new GameObject("SlotsAudioManager");
				DontDestroyOnLoad(go);
				s_instance = go.AddComponent<SlotsAudioManager>();
			}
			return s_instance;
		}
	}

	private AudioMixer ActiveMixer
	{
		get { return m_overrideMixer != null ? m_overrideMixer : Mixer; }
	}

	public float Play(AudioClip clip, float volume = 1f, float startOffset = 0f, float duration = -1f, AudioMixerGroup group = null)
	{
		if (clip == null)
		{
			return 0f;
		}
		// A 3 s clip started at offset 1 lives for 2 s, while a positive duration sets the
		// lifetime outright.
		float length = duration > 0f ? duration : Mathf.Max(clip.length - startOffset, 0f);
		// With no group given the SFX group is used; if that is missing too, the source has no
		// mixer group.
		AudioSource source = NewSource(clip, volume, false, group ?? GetMixerGroup("SFX"));
		source.time = startOffset;
		Destroy(source.gameObject, length);
		return length;
	}

	public float Play(AudioSource source, float volume = 1f, float startOffset = 0f, float duration = -1f)
	{
		if (source == null || source.clip == null)
		{
			return 0f;
		}
		source.volume = volume;
		source.Play();
		source.time = startOffset;
		return duration > 0f ? duration : Mathf.Max(source.clip.length - startOffset, 0f);
	}

	public AudioSource PlayNewSource(AudioClip clip)
	{
		return clip == null ? null : NewSource(clip, 1f, false, GetMixerGroup("SFX"));
	}

	public AudioSource PlayUnique(AudioClip clip)
	{
		if (clip == null)
		{
			return null;
		}
		// An existing source still playing the same clip is returned, so repeated calls don't
		// stack; finished or destroyed sources don't count.
		AudioSource playing = m_sources.Find(s => s != null && s.clip == clip && s.isPlaying);
		return playing != null ? playing : PlayNewSource(clip);
	}

	public float PlayFromSet(List<AudioClip> clips)
	{
		return clips == null || clips.Count == 0 ? 0f : Play(clips[Random.Range(0, clips.Count)]);
	}

	public float PlaySound(string name, string machineName = null)
	{
		AudioClip clip = null;
		if (!string.IsNullOrEmpty(machineName))
		{
			clip = Resources.Load<AudioClip>(machineName + "/Audio/" + name);
		}
		return Play(clip ?? Resources.Load<AudioClip>("Audio/" + name));
	}

	public AudioSource Loop(AudioClip clip, float volume = 1f, float delay = 0f, float tail = 0f)
	{
		if (clip == null)
		{
			return null;
		}
		AudioSource source = NewSource(clip, volume, true, GetMixerGroup("Music"));
		if (delay > 0f)
		{
			source.PlayDelayed(delay);
		}
		return source;
	}

	public void KillAudioSource(AudioSource source)
	{
		if (source != null)
		{
			source.Stop();
			m_sources.Remove(source);
			Destroy(source.gameObject);
		}
	}

	public void Stop()
	{
		// The loop runs over a copy because KillAudioSource removes entries from the list.
		foreach (AudioSource source in m_sources.ToArray())
		{
			KillAudioSource(source);
		}
		m_sources.Clear();
	}

	public AudioMixerGroup GetMixerGroup(string name)
	{
		if (ActiveMixer == null)
		{
			return null;
		}
		AudioMixerGroup[] groups = ActiveMixer.FindMatchingGroups(name);
		// Only the first group that matches the name is used.
		return groups.Length > 0 ? groups[0] : null;
	}

	public void ChangeMixerSnapshot(string snapshotName, float time)
	{
		AudioMixerSnapshot snapshot = ActiveMixer != null ? ActiveMixer.FindSnapshot(snapshotName) : null;
		if (snapshot != null)
		{
			snapshot.TransitionTo(time);
		}
	}

	public void SetOverrideMixer(AudioMixer mixer)
	{
		m_overrideMixer = mixer;
	}

	public void UnsetOverrideMixer()
	{
		m_overrideMixer = null;
	}

	private AudioSource NewSource(AudioClip clip, float volume, bool loop, AudioMixerGroup group)
	{
		GameObject go = new GameObject(clip.name);
		go.transform.SetParent(transform, false);
		AudioSource source = go.AddComponent<AudioSource>();
		source.clip = clip;
		source.volume = volume;
		source.loop = loop;
		source.outputAudioMixerGroup = group;
		source.Play();
		// Sources destroyed by their timed Destroy compare equal to null and are dropped here.
		m_sources.RemoveAll(s => s == null);
		m_sources.Add(source);
		return source;
	}
}
