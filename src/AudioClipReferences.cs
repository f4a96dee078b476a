/*
 * Indexes the serialized clips by lower-cased name at Awake, so lookups ignore case. Null clips
 * are skipped, and when names repeat the first clip in the list is kept. GetOrLoad falls back to
 * Resources under "Audio/" for names not in the list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AudioClipReferences : MonoBehaviour
{
    public List<AudioClip> AudioClips;

    private Dictionary<string, AudioClip> AudioClipMap
    {
        get;
        set;
    }

    void Awake()
    {
        AudioClipMap = new Dictionary<string, AudioClip>();
        
        if (AudioClips == null)
        {
            return;
        }

        foreach (AudioClip clip in AudioClips)
        {
            if (clip != null && !AudioClipMap.ContainsKey(clip.name.ToLower()))
            {
                AudioClipMap.Add(clip.name.ToLower(), clip);
            }
        }
    }

    public bool Contains(string name)
    {
        return AudioClipMap.ContainsKey(name.ToLower());
    }

    public AudioClip Get(string name)
    {
        // Throws KeyNotFoundException for an unknown name; check Contains first or use GetOrLoad.
        return AudioClipMap[name.ToLower()];
    }

    public Dictionary<string, AudioClip> ToLookupMap()
    {
        // Returns a copy, so changes to it leave the internal map untouched.
        return new Dictionary<string, AudioClip>(AudioClipMap);
    }

    public AudioClip GetOrLoad(string name)
    {
        if(AudioClipMap.ContainsKey(name.ToLower()))
        {
            return Get(name);
        }
        return Resources.Load<AudioClip>("Audio/" + name);
    }
}
