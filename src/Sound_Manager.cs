// Stand-in for the sound output: each sound is an AudioSource of its own playing a silent clip; nothing is heard.
using UnityEngine;

/// <summary>
/// Plays sound effects at a position.
/// </summary>
public static class Sound_Manager {

    /// <summary>
    /// The hero footsteps loop and stay for their owner to pause and resume; any other sound removes
    /// itself when its clip ends. With a parent, the sound follows it.
    /// </summary>
    public static AudioSource PlaySound(Sound sound, Vector3 position, Transform parent = null) {
        GameObject soundGameObject = new GameObject("Sound_" + sound);
        soundGameObject.transform.position = position;
        if (parent != null) {
            soundGameObject.transform.parent = parent;
        }
        AudioSource audioSource = soundGameObject.AddComponent<AudioSource>();
        audioSource.clip = (AudioClip)Resource_Loader.Load("Sound/" + sound);
        audioSource.volume = Options.GetAudio(Options.AudioType.Sound);
        audioSource.loop = sound == Sound.Footsteps_Hero;
        audioSource.Play();
        if (!audioSource.loop) {
            Object.Destroy(soundGameObject, audioSource.clip.length);
        }
        return audioSource;
    }

}
