using UnityEngine;

/// <summary>
/// The main menu's first window: a new campaign, New Game+, continue the saved campaign,
/// multiplayer and credits, picked with the cursor; the entries wrap top to bottom.
/// </summary>
public class Window_MainMenu : MonoBehaviour, IMainMenuWindow {

    private CursorMenu cursorMenu;

    private void Awake() {
        cursorMenu = new CursorMenu();
        cursorMenu.AddCursorAction(0, 4, 1, -1, -1, SetBackgroundVisibility("NewGame", false), SetBackgroundVisibility("NewGame", true), () => NewGame(GameState.GameMode.Campaign));
        cursorMenu.AddCursorAction(1, 0, 2, -1, -1, SetBackgroundVisibility("NewGamePlus", false), SetBackgroundVisibility("NewGamePlus", true), () => NewGame(GameState.GameMode.NewGamePlus));
        cursorMenu.AddCursorAction(2, 1, 3, -1, -1, SetBackgroundVisibility("Continue", false), SetBackgroundVisibility("Continue", true), Continue);
        cursorMenu.AddCursorAction(3, 2, 4, -1, -1, SetBackgroundVisibility("Multiplayer", false), SetBackgroundVisibility("Multiplayer", true), () => Loader.Load("MultiplayerMenu"));
        cursorMenu.AddCursorAction(4, 3, 0, -1, -1, SetBackgroundVisibility("Credits", false), SetBackgroundVisibility("Credits", true), () => MainMenuHandler.ActiveWindow_Static(MainMenuHandler.WindowType.Credits));
        cursorMenu.SetupDirections();
        cursorMenu.SelectFirstAction();
    }

    private void Update() {
        cursorMenu.Update();
    }

    private MyUtils.DelVoid SetBackgroundVisibility(string transformName, bool visibility) {
        return () => transform.Find(transformName).Find("Background").gameObject.SetActive(visibility);
    }

    /// <summary>
    /// Starts the game state afresh in that mode, then the character creator takes over.
    /// </summary>
    private void NewGame(GameState.GameMode gameMode) {
        GameState.ResetInit();
        GameState.Init(gameMode);
        Hide();
        Window_CharacterCreator.Show();
    }

    /// <summary>
    /// Loads the saved campaign and opens its player in the edit creator; OK keeps the edited
    /// skeleton for the player, and the creator goes on to the overmap. Nothing happens without a save.
    /// </summary>
    private void Continue() {
        if (!SaveLoad.Load()) return;
        Hide();
        Window_EditCharacterCreator.Show(GameState.playerInfo.playerName, GameState.playerInfo.skeleton, (skeleton) => {
            GameState.playerInfo.skeleton = skeleton;
        });
    }

    public void Show() {
        gameObject.SetActive(true);
    }

    public void Hide() {
        gameObject.SetActive(false);
    }

}
