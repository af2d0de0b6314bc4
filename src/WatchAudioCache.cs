/*
 * Static lookup of hit sounds by model index from the scene's instance; an index at or past the
 * list's end returns null, so that model plays no sound.
 */
using System.Collections.Generic;
using UnityEngine;

public class WatchAudioCache : MonoBehaviour
{
    public List<AudioClip> audioClips;

    private static WatchAudioCache _instance;

    private void Awake()
    {
        _instance = this;
    }

    public static AudioClip GetClip(int index)
    {
        if (index >= _instance.audioClips.Count)
        {
            return null;
        }

        return _instance.audioClips[index];
    }
}
