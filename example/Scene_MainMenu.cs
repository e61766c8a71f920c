/*
 * Builds the main menu under an inactive canvas: the fade, cinematic bar and debug message
 * windows, the animated logo and the menu windows. The canvas is activated last, so each window's
 * Awake finds its children. The music player and Loader_Callback sit at the scene root and are
 * active, so they wake as soon as they are added.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// "MainMenu": the canvas with the windows the menus use, the animated logo and the music player.
/// </summary>
public static class Scene_MainMenu {

    public static void Build() {
        GameObject canvas = global::Build.UI("Canvas", null, false);

        GameObject fade = global::Build.UI("Window_FadeToBlack", canvas.transform);
        global::Build.Image("Black", fade.transform);
        fade.AddComponent<Window_FadeToBlack>();

        GameObject bars = global::Build.UI("Window_CinematicBars", canvas.transform);
        global::Build.UI("Top", bars.transform);
        global::Build.UI("Bot", bars.transform);
        bars.AddComponent<Window_CinematicBars>();

        GameObject debug = global::Build.UI("Window_DebugMessages", canvas.transform);
        global::Build.Text("Messages", debug.transform, "");
        debug.AddComponent<Window_DebugMessages>();

        Image logo = global::Build.Image("Logo", canvas.transform);
        ImageAnimator animator = logo.gameObject.AddComponent<ImageAnimator>();
        animator.frames = new Sprite[] {
            Resources.Load<Sprite>("Logo/logo_0"),
            Resources.Load<Sprite>("Logo/logo_1"),
            Resources.Load<Sprite>("Logo/logo_2"),
            Resources.Load<Sprite>("Logo/logo_3"),
        };
        // Four frames at 10 per second: each shows for 0.1 s and the loop repeats every 0.4 s.
        animator.framesPerSecond = 10;

        Scene_MainMenu_Windows.Build(canvas.transform);

        global::Build.Obj("Music_Player").AddComponent<Music_Player>();
        global::Build.Obj("Loader_Callback").AddComponent<Loader_Callback>();
        canvas.SetActive(true);
    }

}
