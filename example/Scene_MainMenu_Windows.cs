using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The menu part of "MainMenu": the main window, the credits, the two character creators, the
/// choice and text entry windows, the SpriteHolder, and the pfSkeleton_Camera prefab that the
/// creators preview with.
/// </summary>
public static class Scene_MainMenu_Windows {

    /// <summary>Adds the windows under the scene's canvas (built inactive, activated by the caller).</summary>
    public static void Build(Transform canvas) {
        Transform pfSkeleton_Camera = Prefab_SkeletonCamera();
        // The creators rebuild sprite sheets, whose overmap form reads its body mask.
        global::Build.Obj("SpriteHolder", canvas).AddComponent<SpriteHolder>();

        // Hidden until the main window opens it; its Awake runs then. It comes before the main
        // window, so the key that opens it again is not read by it in the same frame.
        GameObject credits = global::Build.UI("Window_Credits", canvas, false);
        global::Build.Text("Label_Developer", credits.transform);
        global::Build.Text("Label_CheckOut", credits.transform);
        global::Build.Text("Label_ThankYou", credits.transform);
        foreach (string link in new string[] { "Twitter", "Facebook", "Forum", "Website", "Art" }) Row(link, credits.transform, link);
        Window_Credits windowCredits = credits.AddComponent<Window_Credits>();

        GameObject main = global::Build.UI("Window_MainMenu", canvas);
        Row("NewGame", main.transform, "New Campaign");
        Row("NewGamePlus", main.transform, "New Game+");
        Row("Continue", main.transform, "Continue");
        Row("Multiplayer", main.transform, "Multiplayer");
        Row("Credits", main.transform, "Credits");
        Window_MainMenu windowMain = main.AddComponent<Window_MainMenu>();

        MainMenuHandler handler = global::Build.Obj("MainMenuHandler", canvas).AddComponent<MainMenuHandler>();
        handler.window_MainMenu = windowMain;
        handler.window_Credits = windowCredits;

        // The creators hide themselves in Awake.
        GameObject creator = CreatorWindow("Window_CharacterCreator", canvas);
        Row("Name", creator.transform, "");
        Row("RandomBtn", creator.transform, "Random");
        Row("BackBtn", creator.transform, "");
        creator.AddComponent<Window_CharacterCreator>().pfSkeleton_Camera = pfSkeleton_Camera;

        GameObject editCreator = CreatorWindow("Window_EditCharacterCreator", canvas);
        global::Build.Row("Name", editCreator.transform);
        editCreator.AddComponent<Window_EditCharacterCreator>().pfSkeleton_Camera = pfSkeleton_Camera;

        ModalWindows(canvas);
    }

    /// <summary>
    /// The choice and text entry windows; they hide themselves in Awake. They come after the windows
    /// that open them, so the key that closes one is not read again below it in the same frame.
    /// </summary>
    public static void ModalWindows(Transform canvas) {
        GameObject multipleChoice = global::Build.UI("Window_MultipleChoice", canvas);
        global::Build.Text("Title", multipleChoice.transform);
        global::Build.Text("Choices", multipleChoice.transform);
        multipleChoice.AddComponent<Window_MultipleChoice>();

        GameObject keyboard = global::Build.UI("Window_GamepadKeyboard", canvas);
        global::Build.Text("Title", keyboard.transform);
        global::Build.Text("Text", keyboard.transform);
        keyboard.AddComponent<Window_GamepadKeyboard>();
    }

    /// <summary>The children both character creators look up.</summary>
    private static GameObject CreatorWindow(string name, Transform canvas) {
        GameObject window = global::Build.UI(name, canvas);
        global::Build.Text("Label_CharacterCreator", window.transform);
        global::Build.Text("Label_Name", window.transform);
        Row("SkeletonTypeBtn", window.transform, "Skeleton Type");
        foreach (string part in new string[] { "Helmet", "Body", "Weapon", "SkinColor" }) {
            global::Build.Text("Index", Row(part, window.transform, "").transform);
        }
        Row("Gloves", window.transform, "");
        Row("RandomizeAll", window.transform, "");
        Row("BeginBtn", window.transform, "");
        global::Build.Row("Rotate", window.transform, "RotateButton");
        GameObject spriteControls = global::Build.UI("SpriteControls", window.transform);
        global::Build.Text("Label_Next", spriteControls.transform);
        global::Build.Text("Label_Previous", spriteControls.transform);
        global::Build.Image("Image_Next", spriteControls.transform);
        global::Build.Image("Image_Previous", spriteControls.transform);
        global::Build.RawImage("SkeletonCamera", window.transform);
        return window;
    }

    /// <summary>A cursor row: its "Text" caption and a "Background" that shows while it is selected.</summary>
    public static GameObject Row(string name, Transform parent, string caption) {
        GameObject row = global::Build.Row(name, parent, "Background");
        row.transform.Find("Text").GetComponent<Text>().text = caption;
        row.transform.Find("Background").gameObject.SetActive(false);
        return row;
    }

    /// <summary>
    /// pfSkeleton_Camera: a camera and the skeleton it looks at, which plays its animations on its
    /// "Body", whose renderer carries the sprite sheet.
    /// </summary>
    public static Transform Prefab_SkeletonCamera() {
        GameObject root = global::Build.Prefab("pfSkeleton_Camera");
        Skeleton_Camera skeletonCamera = root.AddComponent<Skeleton_Camera>();
        skeletonCamera.camera = global::Build.Obj("Camera", root.transform).AddComponent<Camera>();
        GameObject skeleton = global::Build.Obj("Skeleton", root.transform);
        GameObject body = global::Build.Obj("Body", skeleton.transform);
        body.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Sprites/Default"));
        body.AddComponent<UnitSkeleton>();
        skeletonCamera.skeleton = skeleton.transform;
        skeletonCamera.unitAnimation = skeleton.AddComponent<UnitAnimation>();
        return root.transform;
    }

}
