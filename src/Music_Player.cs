using System.Collections;
using UnityEngine;

/// <summary>
/// Static access goes through the last started instance; calls made before Start will fail.
/// </summary>
public class Music_Player : MonoBehaviour {

    private static Music_Player instance;
    private AudioClip[] musicList;

    private AudioSource aSource;
    private AudioClip clip;
    private IEnumerator coroutine;
    private bool paused;
    private Music currentlyPlaying;

    //List of music created depending on what music will be played in the game
    public enum Music { Dominion, PirateAction };

    private void Start() {
        instance = this;

        //Make sure to put all music sources in this array
        musicList = new AudioClip[] {
            (AudioClip)Resource_Loader.Load("Music/dominion"),
            (AudioClip)Resource_Loader.Load("Music/pirateAction")
        };

        aSource = gameObject.AddComponent<AudioSource>();
        transform.position = Vector3.zero;
        clip = musicList[0];
        aSource.clip = clip;
        aSource.priority = 0;
        aSource.spatialBlend = 0f;
        aSource.volume = 1f;
        aSource.loop = true;
        aSource.Play();
        currentlyPlaying = Music.Dominion;

        RefreshVolume();
    }

    //Can have multiple music play cases
    public static void Play(Music music) {
        // Asking for the current track again does not restart it.
        if (instance.currentlyPlaying == music) return;
        instance.currentlyPlaying = music;
        // The chosen track loops; a queued NextSong from an earlier skip would cut it off.
        if (instance.coroutine != null) instance.StopCoroutine(instance.coroutine);
        instance.paused = false;
        switch (music) {
            case Music.Dominion:
                instance.clip = instance.musicList[0];
                instance.aSource.clip = instance.clip;
                instance.aSource.Play();
                break;
            case Music.PirateAction:
                instance.clip = instance.musicList[1];
                instance.aSource.clip = instance.clip;
                instance.aSource.Play();
                break;
        }
    }

    //Goes to the next song in the music array 
    private void NextSong() {
        int nextIndex = (System.Array.IndexOf(musicList, clip) + 1) % musicList.Length;
        clip = musicList[nextIndex];
        currentlyPlaying = (Music)nextIndex;
        paused = false;
        aSource.clip = clip;
        aSource.Play();
        coroutine = NextSong(clip.length);
        StartCoroutine(coroutine);
    }

    //Goes to next song after time variable
    private IEnumerator NextSong(float time) {
        yield return StartCoroutine(WaitForRealSeconds(time));
        NextSong();
    }

    //Waits in real time, extending the wait while the music is paused
    private IEnumerator WaitForRealSeconds(float time) {
        float start = Time.realtimeSinceStartup;
        while (Time.realtimeSinceStartup < start + time) {
            // Pushing the deadline out by each paused frame keeps the timer in step with paused
            // playback.
            if (paused) time += Time.unscaledDeltaTime;
            yield return null;
        }
    }

    public static void RefreshVolume() {
        instance.aSource.volume = Options.GetAudio(Options.AudioType.Music);
    }

    public static void SkipSong() {
        // coroutine is set only by NextSong, so this fails if no song was queued yet.
        instance.StopCoroutine(instance.coroutine);
        instance.aSource.Stop();
        instance.NextSong();
    }

    public static void Stop() {
        instance.StopCoroutine(instance.coroutine);
        instance.aSource.Stop();
    }

    public static void ResumeStopped() {
        instance.NextSong();
    }

    public static void Pause() {
        instance.paused = true;
        instance.aSource.Pause();
    }

    public static void Resume() {
        // Unlike the other static calls, this tolerates a missing player.
        if (instance == null) return;
        if (instance.paused) {
            instance.paused = false;
            instance.aSource.Play();
        }
    }
}
