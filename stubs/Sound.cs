// Stand-in for the outside sound helper the scripts call. It keeps clip names under their keys and,
// with no audio device here, logs each clip it plays and each stop; a key never loaded logs an error.
using System.Collections.Generic;
using UnityEngine;

public static class Sound
{
    static readonly Dictionary<string, string> seClips = new Dictionary<string, string>();
    static readonly Dictionary<string, string> bgmClips = new Dictionary<string, string>();

    public static void LoadSe(string key, string clip) { seClips[key] = clip; }
    public static void LoadBgm(string key, string clip) { bgmClips[key] = clip; }
    public static void PlaySe(string key) { Play(seClips, "se", key); }
    public static void PlayBgm(string key) { Play(bgmClips, "bgm", key); }
    public static void StopBgm() { Debug.Log("[bgm] stop"); }

    static void Play(Dictionary<string, string> clips, string kind, string key)
    {
        if (clips.TryGetValue(key, out string clip))
        {
            Debug.Log("[" + kind + "] " + clip);
        }
        else
        {
            Debug.LogError("Sound: no " + kind + " loaded under '" + key + "'");
        }
    }
}
