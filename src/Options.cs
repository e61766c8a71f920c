using UnityEngine;

/// <summary>
/// The player's settings, kept in PlayerPrefs.
/// </summary>
public static class Options {

    public enum AudioType {
        Music,
        Sound,
    }

    public static float GetAudio(AudioType audioType) {
        return PlayerPrefs.GetFloat("Audio_" + audioType, 1f);
    }

}
