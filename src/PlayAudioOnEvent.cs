/*
 * Plays the first clip in Events whose Name equals the name passed to OnEvent, at this component's
 * Volume, through the shared audio manager. An unknown name does nothing.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

public class PlayAudioOnEvent : MonoBehaviour
{
    [SerializeField]
    public List<AudioEvent> Events;

    public float Volume = 1.0f;

    // Use this for initialization
    private void Start()
    {
    }

    public void OnEvent( string EventName )
    {
        var ae = Events.FirstOrDefault( e => e.Name == EventName );
        if ( ae != null )
        {
            SlotsAudioManager.Instance.Play( ae.Audio, Volume );
        }
    }
}

[System.Serializable]
public class AudioEvent
{
    public string Name;
    public AudioClip Audio;
}
