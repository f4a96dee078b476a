/*
 * Plays a clip on start through the shared audio manager after an optional delay, as a one-shot, a
 * managed loop or a unique source. A source that comes back is routed to the music mixer group. On
 * destroy it stops the manager's audio and stops and destroys any source it kept.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.Audio;

public class PlayAudioScript : MonoBehaviour
{
	public AudioClip Audio;

	public AudioMixerGroup MusicMixerGroup;

	public float Delay = 0;
	public float Volume = 1;
	public bool OneShot = true;
	public bool Loop = false;

	private AudioSource PlayingSource;

	private System.Collections.IEnumerator Start()
	{
		if ( Audio == null || SlotsAudioManager.Instance == null )
		{
			yield break;
		}

        if( Delay > 0 )
		    yield return new WaitForSeconds( Delay );

       // If we get unloaded during the 'yield' and audio is destroyed, we should bail
        if( Audio == null || SlotsAudioManager.Instance == null )
        {
            yield break;
        }

        // Plain one-shots keep no source, so the mixer routing and the OnDestroy source cleanup
        // apply only to looped or unique playback.
        if ( OneShot )
		{
			if( Loop )
			{
				PlayingSource = SlotsAudioManager.Instance.Loop( Audio, volume: Volume, delay: 0f, tail: 5f );
			}
			else
			{
				SlotsAudioManager.Instance.Play( Audio, Volume );
			}
		}
		else
		{
			PlayingSource = SlotsAudioManager.Instance.PlayUnique( Audio );
			PlayingSource.volume = Volume;
		}
		
		if ( MusicMixerGroup != null && PlayingSource != null )
		{
			PlayingSource.outputAudioMixerGroup = MusicMixerGroup;
		}
	}

	void OnDestroy()
	{
		if ( SlotsAudioManager.Instance != null )
		{
			SlotsAudioManager.Instance.Stop( );
		}
		
		if ( PlayingSource != null )
		{
			PlayingSource.Stop();
			GameObject.Destroy(PlayingSource.gameObject);
			PlayingSource = null;
		}
	}
}
