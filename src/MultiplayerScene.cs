using UnityEngine;

/// <summary>
/// The multiplayer menu: one sub shown at a time (the main panel, whose entries start a battle, open the
/// character menu or go back to the main menu, and the character menu), and the preview camera of the
/// multiplayer character, whose look is read back from the options.
/// </summary>
public class MultiplayerScene : MonoBehaviour {

    public enum Sub {
        Main,
        Character,
    }

    public static Skeleton_Camera skeletonCamera;

    public Transform pfSkeleton_Camera;
    public MultiplayerScene_Menu_Character menu_Character;

    private CursorMenu cursorMenu;
    private Sub activeSub;

    private void Awake() {
        // The skin colours that the sheet and the character menu read.
        GameState.InitConstantArrays();
        if (Multiplayer.multiplayerSkeleton == null) {
            Multiplayer.multiplayerSkeleton = Options.GetMultiplayerSkeleton();
        }

        // Placed far from the play area, as the character creators place theirs.
        skeletonCamera = Instantiate(pfSkeleton_Camera, new Vector3(-1000, -2000), Quaternion.identity).GetComponent<Skeleton_Camera>();
        skeletonCamera.Setup(Multiplayer.multiplayerSkeleton.GetSkeletonSpriteSheet(), 1024);
        skeletonCamera.camera.orthographicSize = 10f;
        skeletonCamera.unitAnimation.PlayAnim(UnitAnimType.Idle, new Vector3(0, -1));

        cursorMenu = new CursorMenu();
        cursorMenu.AddCursorAction(2, 1, 0, -1, -1, SetBackgroundVisibility("BtnPlay", false), SetBackgroundVisibility("BtnPlay", true), Play);
        cursorMenu.AddCursorAction(0, 2, 1, -1, -1, SetBackgroundVisibility("BtnCharacter", false), SetBackgroundVisibility("BtnCharacter", true), () => SetActiveSub(Sub.Character));
        cursorMenu.AddCursorAction(1, 0, 2, -1, -1, SetBackgroundVisibility("BtnBack", false), SetBackgroundVisibility("BtnBack", true), () => Loader.Load("MainMenu"));
        cursorMenu.SetupDirections();
        SetActiveSub(Sub.Main);
    }

    private void Update() {
        if (activeSub == Sub.Main) {
            cursorMenu.Update();
        }
    }

    /// <summary>
    /// A new multiplayer game in the defense mode, fought in the battle scene; this machine hosts it.
    /// </summary>
    private void Play() {
        GameState.ResetInit();
        GameState.Init(GameState.GameMode.Multiplayer_Defense);
        Loader.Load("GameScene");
    }

    private MyUtils.DelVoid SetBackgroundVisibility(string transformName, bool visibility) {
        return () => transform.Find("Main").Find(transformName).Find("Background").gameObject.SetActive(visibility);
    }

    public void SetActiveSub(Sub sub) {
        activeSub = sub;
        transform.Find("Main").gameObject.SetActive(sub == Sub.Main);
        if (sub == Sub.Character) {
            menu_Character.Show();
        } else {
            menu_Character.Hide();
            cursorMenu.SelectFirstAction();
        }
    }

}
