/*
 * Crossfades the machine root's music to the given clip, or, when none is given, to the main
 * machine view's current music and mixer. The root's music idle state is reset just before
 * playing.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Audio;

public class ChangeMusicOperation : MachineOperation
{
	public ChangeMusicOperation(SimpleMachineFeature view, AudioClip music, float crossfadeSeconds, AudioMixerGroup mixerGroup, bool loop = true)
	{
		View = view;
		Music = music;
		CrossfadeSeconds = crossfadeSeconds;
		MixerGroup = mixerGroup;
		Loop = loop;
	}

	public SimpleMachineFeature View { get; private set; }
	public AudioClip Music { get; private set; }
	public float CrossfadeSeconds { get; private set; }
	public AudioMixerGroup MixerGroup { get; private set; }
	public bool Loop { get; private set; }

	protected override IEnumerator Process()
	{
		SimpleMachineRoot root = View.Root;
		// With no root the step ends without playing anything.
		if (root == null)
		{
			yield break;
		}
		AudioClip music = Music;
		AudioMixerGroup mixer = MixerGroup;
		if (music == null && root.MainMachineView != null)
		{
			music = root.MainMachineView.GetCurrentMusic();
			mixer = root.MainMachineView.GetCurrentMusicMixer();
		}
		// If no clip is found at all, this step leaves the playing music as it is.
		if (music != null)
		{
			root.ResetMusicIdle();
			root.PlayMachineMusic(music, CrossfadeSeconds, mixer, Loop);
		}
	}
}
