/*
 * Plays the attached AudioSource at start with the given probability and, if asked, only once per
 * Key per session.
 */
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween;

public class AudioTrigger : MonoBehaviour {
    public string Key;
    public bool OncePerSession;
    public float Probability;

    void Start()
    {
        if (Random.Range(0f, 1f) < Probability)
        {
            bool played = PlayedKeys.Contains(Key);

            if (!OncePerSession || !played)
            {
                GetComponent<AudioSource>().Play();
                PlayedKeys.Add(Key);
            }
        }
    }

    void Update()
    {

    }

    /// <summary>
    /// Static, so every trigger shares it for as long as the app runs.
    /// </summary>
    public static List<string> PlayedKeys = new List<string>();
}
