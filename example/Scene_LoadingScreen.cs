using UnityEngine;

/// <summary>
/// "LoadingScreen": the Loader that takes the game on to the level asked for, and its label.
/// </summary>
public static class Scene_LoadingScreen {

    public static void Build() {
        GameObject canvas = global::Build.UI("Canvas", null, false);
        global::Build.Text("Loading", canvas.transform, "Loading...");
        global::Build.Obj("Loader").AddComponent<Loader>();
        canvas.SetActive(true);
    }

}
