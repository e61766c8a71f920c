/// <summary>
/// The opening tutorial battle: while it runs the player cannot be hurt. Its node's battle being
/// over completes it (OvermapNode.OvermapBattleOver).
/// </summary>
public static class GameState_Tutorial {

    public static bool active = false;

    public static void Begin() {
        active = true;
    }

}
