/// <summary>
/// The village tutorial: the first battle after the opening one, where GameState prompts the player
/// as the capture points fall. It lasts until that battle is over (OvermapNode.OvermapBattleOver).
/// </summary>
public static class GameState_TutorialVillage {

    public static bool active = false;

    public static void Begin() {
        active = true;
    }

}
