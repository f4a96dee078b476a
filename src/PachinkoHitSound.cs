/*
 * Plays a hit sound by name. Hit picks SpecialAudioFileName or AudioFileName, and PlaySound
 * resolves that name to a clip.
 */
using System;
using System.Linq;
using UnityEngine;

public class PachinkoHitSound : MonoBehaviour {
    public String MachineName;
    public String AudioFileName;
    public String SpecialAudioFileName;

    public void Hit(bool special = false) {
        if(special) {
            PlaySound(SpecialAudioFileName);
        } else {
            PlaySound(AudioFileName);
        }
    }

    /// <summary>
    /// Looks first in the latest SlotLoader bundle, then in Resources under MachineName + "Audio/",
    /// then under "Audio/". It returns 0 when no clip is found, and otherwise whatever
    /// SlotsAudioManager.Play returns.
    /// </summary>
    public float PlaySound(string sound, float vol = 1.0f, float startOffset = 0.0f) {
        if(SlotLoader.LatestLoader != null && SlotLoader.LatestLoader.Bundle.Contains(sound)) {
            return SlotsAudioManager.Instance.Play(SlotLoader.LatestLoader.Bundle.LoadAsset(sound) as AudioClip,vol,startOffset);
        }

        AudioClip clip = Resources.Load(MachineName + "Audio/" + sound) as AudioClip;

        if(clip == null) {
            clip = Resources.Load("Audio/" + sound) as AudioClip;
        }


        if(clip == null) {
            return 0.0f;
        } else {
            return SlotsAudioManager.Instance.Play(clip,vol,startOffset);
        }
    }
}
