using UnityEngine;

/// <summary>
/// "MultiplayerMenu": the MultiplayerScene with its main panel and its character menu, the choice
/// and text entry windows that the character menu opens, the SpriteHolder and the Loader_Callback.
/// </summary>
public static class Scene_MultiplayerMenu {

    public static void Build() {
        GameObject canvas = global::Build.UI("Canvas", null, false);
        // The character menu rebuilds sprite sheets, whose overmap form reads its body mask.
        global::Build.Obj("SpriteHolder", canvas.transform).AddComponent<SpriteHolder>();

        GameObject main = global::Build.UI("Main", canvas.transform);
        Scene_MainMenu_Windows.Row("BtnPlay", main.transform, "Play");
        Scene_MainMenu_Windows.Row("BtnCharacter", main.transform, "Character");
        Scene_MainMenu_Windows.Row("BtnBack", main.transform, "Back");

        // Hidden until the main panel opens it; its Awake runs then.
        GameObject character = global::Build.UI("Menu_Character", canvas.transform, false);
        global::Build.Text("Label_PlayerName", character.transform);
        Scene_MainMenu_Windows.Row("BtnPlayerName", character.transform, "");
        Scene_MainMenu_Windows.Row("BtnSkeletonType", character.transform, "Skeleton Type");
        foreach (string part in new string[] { "BtnHelmet", "BtnBody", "BtnWeapon", "BtnSkinColor" }) {
            global::Build.Text("Index", Scene_MainMenu_Windows.Row(part, character.transform, "").transform);
        }
        Scene_MainMenu_Windows.Row("BtnGloves", character.transform, "");
        Scene_MainMenu_Windows.Row("BtnRandomizeAll", character.transform, "");
        Scene_MainMenu_Windows.Row("BtnBack", character.transform, "");
        global::Build.RawImage("SkeletonCamera", character.transform);
        MultiplayerScene_Menu_Character menuCharacter = character.AddComponent<MultiplayerScene_Menu_Character>();

        Scene_MainMenu_Windows.ModalWindows(canvas.transform);

        MultiplayerScene multiplayerScene = canvas.AddComponent<MultiplayerScene>();
        multiplayerScene.pfSkeleton_Camera = Scene_MainMenu_Windows.Prefab_SkeletonCamera();
        multiplayerScene.menu_Character = menuCharacter;
        menuCharacter.multiplayerScene = multiplayerScene;

        global::Build.Obj("Loader_Callback").AddComponent<Loader_Callback>();
        canvas.SetActive(true);
    }

}
