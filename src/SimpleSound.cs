/*
 * Plays sound effects through SlotsAudioManager. Each name is resolved to a clip first from an
 * optional lookup map keyed by lowercased file name, then from Resources under "Audio/". Sound
 * enum values map to lists of file names, and one is picked at random or by index. Non-oneshot
 * enum playback gets its own AudioSource, tracked in SourceMap so Stop(Sound) can destroy it. A
 * coroutine run on UnityRunner removes and destroys that source once the clip's length has passed.
 */
using Engine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SimpleSound
{
    // ClipMap is a path name to audioclip dictionary - this is the preferred source for accessing clips
    Dictionary<string, AudioClip> ClipMap = null;
    /// <summary>
    /// Holds at most one source per Sound. Playing the same Sound again overwrites the entry, and
    /// the older source is then left to its own coroutine.
    /// </summary>
    Dictionary<Sound, AudioSource> SourceMap = new Dictionary<Sound, AudioSource>();

    /// <summary>
    /// Prefer the method that allows you to provide a lookup map. This method exists to provide compatibilty between SimpleSound and the sound methods available through SlotsGame
    /// </summary>
    /// <param name="machineName"></param>
    public SimpleSound(string machineName)
    {
        // ClipMap stays null here, so every lookup falls back to loading from Resources.
        this.MachineName = machineName;
    }

    public SimpleSound(Dictionary<string,AudioClip> lookupMap)
    {
        // Keys must be lowercase file names without a directory, because FetchOrLoad lowercases
        // and strips the path before looking up.
        this.ClipMap = lookupMap;       
    }

    /// <summary>
    /// Shared by all instances; a Sound missing from this table is logged as an error and not
    /// played.
    /// </summary>
    static Dictionary<Sound, string[]> SoundMap = new Dictionary<Sound, string[]>
    {
	    {Sound.ReelSpin, new string[] {"Video_Reel_Spin","Video_Reel_Spin_1","Video_Reel_Spin_2"}},
        {Sound.ReelStop, new string[] {"Reel_Stop1","Reel_Stop2","Reel_Stop3","Reel_Stop4","Reel_Stop5"}},        
		{Sound.SymbolBonus, new string[] { "sfx_bonus" }},
		{Sound.SymbolHighPay, new string[] { "sting_bigwin" }},
		{Sound.SymbolLowPay, new string[] { "sting_highpay" }},
		{Sound.CreditsRollup, new string[] { "CreditsRollUp" }},
		{Sound.TransitionBonus, new string[] { "sting_transition_bonus" }},
		{Sound.Jackpot, new string[] { "jackpot_pre_sting", "Jackpot_rollup_endtail", "Jackpot_rollup_chime" }},
		{Sound.LevelUp, new string[] { "Sound_Level_Up" }},
        {Sound.HypeBurst, new string[] { "Hype_burst1", "Hype_burst2", "Hype_burst3", "Hype_burst4", "Hype_burst5", "Hype_multiburst" }},
        {Sound.HypeTease, new string[] { "Hype_Fast", "Hype_SloMo" }},
        {Sound.Features, new string[] { "ShiftingWilds" }},
        {Sound.Mission, new string[] { "symbol_collect_uc" }}
	};

    string MachineName { get; set; }
    
    public void Play(Sound sound, bool oneshot = true, int index = -1)
    {
        // Is this sound mapped to a file in the current theme?
        if (!SoundMap.ContainsKey(sound))
        {
            Debug.LogError("SimpleSound.cs: No sound file defined for " + sound.ToString());
            return; // sound doesn't exist
        }
        
        string[] files = SoundMap[sound];
        if (index == -1)
        {
            // Random.Range with int bounds excludes the upper bound, so any file in the list can
            // be picked.
            index = files.Length > 1 ? UnityEngine.Random.Range(0, files.Length) : 0;
        }
        else
        {
            if (index >= files.Length)
                index = index % files.Length;
        }
		
        // Attempt to load the clip first because we need to know its length in order to properly stop it.
        AudioClip clip = FetchOrLoad(files[index]);
        if (clip != null)
        {
            if (oneshot)
            {
                SlotsAudioManager.Instance.Play(clip);
            }
            else
            {
                var source = SlotsAudioManager.Instance.PlayNewSource(clip);
                if (source != null)
                {                                
                    // Only the source is kept, so Stop(Sound) can end this playback early.
                    SourceMap[sound] = source;
                    UnityRunner.Instance.StartCoroutine(WaitForSoundToEnd(source, sound));
                }
            }
        }
    }

    public void Play(string filename, bool warnIfMissing = false, bool oneshot = true)
    {
        AudioClip clip = FetchOrLoad(filename);
        if (clip != null)
        {
            if (oneshot)
            {                
                SlotsAudioManager.Instance.Play(clip);
            }
            else
            {
                SlotsAudioManager.Instance.Play(clip, 1, 0, clip.length);                
            }
        }
        else
        {
            if (warnIfMissing)
                Debug.LogError("Failed to find clip: " + filename);
        }
    }

    public void Stop()
    {
        SlotsAudioManager.Instance.Stop();
    }

    public void Stop(Sound sound)
    {
        if (SourceMap.ContainsKey(sound))
        {
            var source = SourceMap[sound];  
            // Removing the entry first means the end-of-clip coroutine finds no match and leaves
            // the map alone. Its later null check then sees the destroyed source as null.
            SourceMap.Remove(sound);
            
            if (source != null)
            {
                if (source.gameObject != null)
                {
                    GameObject.Destroy(source.gameObject);
                }
            }
        }
    }

	private AudioClip FetchOrLoad(string filename)
	{    
        // remove directory name for lookup if present in the filename
        var key = filename;
        // For example, "Music/Reel_Stop1" is looked up as "reel_stop1", but the full original name
        // is still passed to TryLoad.
        var index = key.LastIndexOf('/');
        if (index >= 0)
        {
            key = filename.Substring(index + 1);
        }

        if (ClipMap != null && ClipMap.ContainsKey(key.ToLower()))
        {
            return ClipMap[key.ToLower()];
        }
        else
        {
            return TryLoad(filename);
        }
	}

    private AudioClip TryLoad(string filename)
    {
        const string uc = "_uc";

        AudioClip clip = null;
        // For "Reel_Stop1", this tries "Audio/Reel_Stop1" and then "Audio/Reel_Stop1_uc",
        // returning null if neither loads.
        string path = string.Format("Audio/{0}", filename);
        clip = Resources.Load<AudioClip>(path);
        if (clip == null)
        {
            clip = Resources.Load<AudioClip>(path + uc); // try _uc
            if (clip == null)
            {
                // otherwise ignore
            }
        }
        return clip;
    }

    private IEnumerator WaitForSoundToEnd(AudioSource source, Sound sound)
    {
        // The wait length is read from the clip when the coroutine starts.
        yield return new WaitForSeconds(source.clip.length);
        
        // The entry is removed only if it still points at this source, so a newer playback of the
        // same Sound stays registered.
        if (SourceMap.ContainsKey(sound) && SourceMap[sound] == source)
        {
            SourceMap.Remove(sound);
        }

        if (source != null)
        {
            if (source.gameObject != null)
            {
                GameObject.Destroy(source.gameObject);
            }
        }
    }
}
