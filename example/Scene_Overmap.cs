using UnityEngine;

/// <summary>
/// "Overmap": the OvermapHandler with the overmap's controls, camera, map and cursor, then the canvas with the
/// campaign timer and the windows the story and the controls open, and the Loader_Callback. Started on its
/// own (no game running) it opens on a new campaign.
/// </summary>
public static class Scene_Overmap {

    public static void Build() {
        if (GameState.playerInfo == null) GameState.Init(GameState.GameMode.Campaign);
        // Built first so that the controls read a key before a closing message hands them back.
        GameObject handler = global::Build.Obj("OvermapHandler", null, false);
        global::Build.Obj("Camera", handler.transform).AddComponent<Camera>();
        global::Build.Obj("Map", handler.transform);
        global::Build.Obj("Cursor", handler.transform).AddComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Overmap/Cursor");
        handler.AddComponent<OvermapControls>();
        handler.AddComponent<OvermapHandler>();

        GameObject canvas = global::Build.UI("Canvas", null, false);
        TextWindow("OvermapWindow_Timer", canvas.transform).AddComponent<OvermapWindow_Timer>();
        TextWindow("Window_NodeInfo", canvas.transform).AddComponent<Window_NodeInfo>();
        TextWindow("Window_RecruitHero", canvas.transform).AddComponent<Window_RecruitHero>();
        TextWindow("Window_PlayerUpgrades_2", canvas.transform).AddComponent<Window_PlayerUpgrades_2>();
        TextWindow("Window_HeroOrders", canvas.transform).AddComponent<Window_HeroOrders>();
        TextWindow("Window_Message", canvas.transform).AddComponent<Window_Message>();

        global::Build.Obj("Loader_Callback").AddComponent<Loader_Callback>();
        handler.SetActive(true);
        canvas.SetActive(true);
    }

    /// <summary>
    /// The battle's tutorial prompts, one child a Window_Tutorial.State, for the GameScene's canvas.
    /// </summary>
    public static GameObject WindowTutorial(Transform canvas) {
        GameObject window = global::Build.UI("Window_Tutorial", canvas);
        global::Build.Text(Window_Tutorial.State.VillageNode_TakeOverNextCapturePoint.ToString(), window.transform, "Take over the next capture point!");
        global::Build.Text(Window_Tutorial.State.IncomingReinforcements.ToString(), window.transform, "Reinforcements are coming from our headquarters!");
        window.AddComponent<Window_Tutorial>();
        return window;
    }

    private static GameObject TextWindow(string name, Transform canvas) {
        GameObject window = global::Build.UI(name, canvas);
        global::Build.Text("Text", window.transform);
        return window;
    }

}
