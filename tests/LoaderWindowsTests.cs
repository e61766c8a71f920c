/*
 * Drives the loader, the fade, cinematic-bar and debug-message windows, the image animator and the
 * music player through the host's frame loop, then reads results back from the text screen. Frames
 * advances the loop one host frame at a time, and Line and Alpha pick one object's line out of the
 * screen dump by its path. Each test calls StartMainMenu first, which also puts Time.timeScale
 * back to 1 after the fade test stops it.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Scene switching through the loading screen, the fade, bars and debug windows, the image
/// animator and the music player, run in the host's "MainMenu" scene.
/// </summary>
public class LoaderWindowsTests {

    /// <summary>
    /// Each step advances the engine by Host.FrameTime, and the asserts count time in these frames:
    /// 15 of them are half of a one-second fade.
    /// </summary>
    private static void Frames(int n) {
        for (int i = 0; i < n; i++) EngineLoop.Step(Host.FrameTime);
    }

    /// <summary>The text screen's line for an object path, or null when it is not on screen.</summary>
    private static string Line(string path) {
        // The two spaces after the path keep a parent from matching its children, so
        // "Canvas/Window_FadeToBlack" does not pick up the line of
        // "Canvas/Window_FadeToBlack/Black".
        return EngineLoop.Screen().Split('\n').FirstOrDefault(l => l.StartsWith(path + "  "));
    }

    /// <summary>
    /// The path must be on screen with an alpha field; if it is not, line is null and the call
    /// throws.
    /// </summary>
    private static float Alpha(string path) {
        string line = Line(path);
        int i = line.IndexOf("alpha=") + 6;
        // The number runs up to the next space, and InvariantCulture parses "0.5" the same way
        // under any current culture.
        return float.Parse(line.Substring(i).Split(' ')[0], System.Globalization.CultureInfo.InvariantCulture);
    }

    private static void StartMainMenu() {
        Host.Start("MainMenu", 1);
        // Reset on every start, since the fade test sets it to 0 and a stopped scaled time would
        // otherwise carry into later tests.
        Time.timeScale = 1f;
        Frames(1);
    }

    [Fact]
    public void Load_GoesThroughLoadingScreen_ThenRunsCallbackOnce() {
        StartMainMenu();
        int calls = 0;
        string loaded = null;
        Loader.Load("MainMenu", level => { calls++; loaded = level; });
        // One frame in, the loader is on its loading screen with progress still 0; five more
        // frames finish the switch, and the callback runs once with the target name.
        Frames(1);
        Assert.Equal("LoadingScreen", Loader.GetActiveScene());
        Assert.Equal(0f, Loader.GetLoadingProgress());
        Frames(5);
        Assert.Equal("MainMenu", Loader.GetActiveScene());
        Assert.Equal(1, calls);
        Assert.Equal("MainMenu", loaded);
    }

    [Fact]
    public void LoadAsync_HoldsAtNinetyPercentUntilGateOpens() {
        StartMainMenu();
        bool gate = false;
        int ready = 0, calls = 0;
        // The arguments are the scene, a callback counted in ready, the gate polled while loading,
        // and the final callback. Ten frames leave progress at 0.9 with ready run once; opening
        // the gate finishes within five frames, and ready does not run a second time.
        Loader.LoadAsync("MainMenu", () => ready++, () => gate, level => calls++);
        Frames(10);
        Assert.Equal("LoadingScreen", Loader.GetActiveScene());
        Assert.Equal(0.9f, Loader.GetLoadingProgress(), 3);
        Assert.Equal(1, ready);
        gate = true;
        Frames(5);
        Assert.Equal("MainMenu", Loader.GetActiveScene());
        Assert.Equal(1, ready);
        Assert.Equal(1, calls);
    }

    [Fact]
    public void LoadAsync_WithoutCallback_ReportsTheTargetSceneOnceActive() {
        StartMainMenu();
        // Null callbacks are accepted, and with the gate already open the switch completes within
        // ten frames.
        Loader.LoadAsync("MainMenu", null, () => true, null);
        Frames(1);
        Assert.Equal("LoadingScreen", Loader.GetActiveScene());
        Frames(10);
        Assert.Equal("MainMenu", Loader.GetActiveScene());
    }

    [Fact]
    public void FadeToBlack_StepsAlphaInUnscaledTime_AndFadeOutHides() {
        StartMainMenu();
        Assert.Null(Line("Canvas/Window_FadeToBlack"));
        // Scaled time is stopped, yet the fade still moves, so it runs on unscaled time: 15 frames
        // are half of the 1-second fade, giving alpha 0.5, and 20 more reach 1.
        Time.timeScale = 0f;
        Window_FadeToBlack.Show(1f);
        Frames(15);
        Assert.Equal(0.5f, Alpha("Canvas/Window_FadeToBlack/Black"), 2);
        Frames(20);
        Assert.Equal(1f, Alpha("Canvas/Window_FadeToBlack/Black"), 3);
        Assert.True(Window_FadeToBlack.IsVisible_Static());
        // The three-argument form is expected to leave the window hidden within 20 frames.
        Window_FadeToBlack.Show(0.5f, 1f, 0f);
        Frames(20);
        Assert.False(Window_FadeToBlack.IsVisible_Static());
    }

    [Fact]
    public void CinematicBars_GrowToHeight_ThenShrinkAndHide() {
        StartMainMenu();
        // The bars take 0.5 s to reach 100 units; 20 frames are past that, so both bars show their
        // full height.
        Window_CinematicBars.Show(0.5f, 100f, Window_CinematicBars.State.Show);
        Frames(20);
        Assert.Contains("size=(0,100)", Line("Canvas/Window_CinematicBars/Top"));
        Assert.Contains("size=(0,100)", Line("Canvas/Window_CinematicBars/Bot"));
        // Hiding takes 1 s, so after 15 frames the height is halfway, at 50. The prefix match lets
        // the value carry decimals.
        Window_CinematicBars.Show(1f, Window_CinematicBars.State.Hide);
        Frames(15);
        Assert.Contains("size=(0,50", Line("Canvas/Window_CinematicBars/Top"));
        Frames(20);
        Assert.False(Window_CinematicBars.IsVisible_Static());
        // Hidden again without a Show between, the bars stay closed.
        Window_CinematicBars.Show(0.5f, Window_CinematicBars.State.Hide);
        Frames(20);
        Assert.False(Window_CinematicBars.IsVisible_Static());
    }

    [Fact]
    public void DebugMessages_NewestFirst_CappedAt1000() {
        StartMainMenu();
        // Messages are joined newest first with a newline, so "second" comes before "first".
        Window_DebugMessages.AddMessage("first");
        Window_DebugMessages.AddMessage("second");
        Assert.Contains("text=\"second\\nfirst\"", Line("Canvas/Window_DebugMessages/Messages"));
        // The 1200 x's now lead the text; keeping the first 1000 characters leaves only x's and
        // drops both earlier messages.
        Window_DebugMessages.AddMessage(new string('x', 1200));
        Assert.Contains("text=\"" + new string('x', 1000) + "\"", Line("Canvas/Window_DebugMessages/Messages"));
        Window_DebugMessages.ClearMessages();
        Window_DebugMessages.Hide();
        Assert.False(Window_DebugMessages.IsVisible_Static());
        // After clearing and hiding, a new message brings the window back with only that message
        // in its text.
        Window_DebugMessages.AddMessage("again");
        Assert.Contains("text=\"again\"", Line("Canvas/Window_DebugMessages/Messages"));
    }

    private static (ImageAnimator, Image, Sprite[]) NewAnimator(bool loop, bool pingpong) {
        // Builds an animator with 4 frames at 10 frames a second under its own holder. The holder
        // is activated last, after the frames and flags are set.
        GameObject holder = Build.UI("Holder", null, false);
        Image image = Build.Image("Animated", holder.transform);
        ImageAnimator animator = image.gameObject.AddComponent<ImageAnimator>();
        Sprite[] frames = Enumerable.Range(0, 4).Select(i => Resources.Load<Sprite>("Frame" + i)).ToArray();
        animator.frames = frames;
        animator.framesPerSecond = 10;
        animator.loop = loop;
        animator.pingpong = pingpong;
        holder.SetActive(true);
        return (animator, image, frames);
    }

    [Fact]
    public void ImageAnimator_LoopsPingPongsAndStops() {
        StartMainMenu();
        var (animator, image, frames) = NewAnimator(true, true);
        int loops = 0;
        animator.onLoop = () => loops++;
        int[] seen = new int[8];
        for (int i = 0; i < 8; i++) {
            // At 10 frames a second, each 0.1 s step moves one frame: up to 3, down to 0 under
            // pingpong and up again, with onLoop counted once in these eight steps.
            EngineLoop.Step(0.1f);
            seen[i] = System.Array.IndexOf(frames, image.sprite);
        }
        Assert.Equal(new[] { 1, 2, 3, 2, 1, 0, 1, 2 }, seen);
        Assert.Equal(1, loops);

        var (once, onceImage, onceFrames) = NewAnimator(false, false);
        // Without loop, 0.45 s is four and a half frames, so the animator rests on the last frame,
        // index 3.
        EngineLoop.Step(0.45f);
        Assert.Same(onceFrames[3], onceImage.sprite);
        // PlayStart shows frame 0 at once, before any step. StopAtLastFrame and GoToLastFrame each
        // leave frame 3 showing after more time passes.
        once.PlayStart();
        Assert.Same(onceFrames[0], onceImage.sprite);
        once.StopAtLastFrame();
        EngineLoop.Step(0.5f);
        Assert.Same(onceFrames[3], onceImage.sprite);
        once.GoToLastFrame();
        EngineLoop.Step(0.1f);
        Assert.Same(onceFrames[3], onceImage.sprite);
        // Setup with new frames shows the first of them at once.
        once.Setup(onceFrames.Take(2).ToArray(), 5);
        Assert.Same(onceFrames[0], onceImage.sprite);
    }

    [Fact]
    public void MusicPlayer_PlaysSkipsPausesAndAdvancesAfterTrackLength() {
        // The stored volume shows as 0.5 on the player's line; it is put back to 1 at the end so
        // later tests play at full volume.
        PlayerPrefs.SetFloat("Audio_Music", 0.5f);
        StartMainMenu();
        Assert.Equal("Music_Player  clip=dominion playing volume=0.5", Line("Music_Player"));
        Music_Player.Play(Music_Player.Music.PirateAction);
        Assert.StartsWith("Music_Player  clip=pirateAction playing", Line("Music_Player"));
        Music_Player.SkipSong();
        Assert.StartsWith("Music_Player  clip=dominion playing", Line("Music_Player"));
        Music_Player.Pause();
        Assert.DoesNotContain("playing", Line("Music_Player"));
        // Paused frames do not count toward the track. If they did, 30 paused frames plus the
        // length less 15 frames would run past the end, yet dominion still shows; 30 more frames
        // pass its end, and pirateAction starts.
        Frames(30);
        Music_Player.Resume();
        Assert.Contains("playing", Line("Music_Player"));
        AudioClip clip = Resources.Load<AudioClip>("Music/dominion");
        Frames((int)(clip.length * 30) - 15);
        Assert.StartsWith("Music_Player  clip=dominion", Line("Music_Player"));
        Frames(30);
        Assert.StartsWith("Music_Player  clip=pirateAction playing", Line("Music_Player"));
        Music_Player.Stop();
        Assert.DoesNotContain("playing", Line("Music_Player"));
        Music_Player.ResumeStopped();
        Assert.StartsWith("Music_Player  clip=dominion playing", Line("Music_Player"));
        PlayerPrefs.SetFloat("Audio_Music", 1f);
    }

    [Fact]
    public void MusicPlayer_PlayAfterSkip_SwitchesTrack_AndStopsTheSkippedTrackTimer() {
        StartMainMenu();
        Music_Player.Play(Music_Player.Music.PirateAction);
        Music_Player.SkipSong();
        // Playing a track after a skip cancels the skipped track's end timer, so a second past
        // dominion's length, pirateAction is still playing.
        Music_Player.Play(Music_Player.Music.PirateAction);
        Assert.StartsWith("Music_Player  clip=pirateAction playing", Line("Music_Player"));
        AudioClip clip = Resources.Load<AudioClip>("Music/dominion");
        Frames((int)(clip.length * 30) + 30);
        Assert.StartsWith("Music_Player  clip=pirateAction playing", Line("Music_Player"));
    }

}
