/// <summary>
/// The multiplayer defense mode's count of the other player's deaths in a battle (GameHandler zeroes it).
/// </summary>
public static class GameHandlerLogic_Multiplayer_Defense {

    public static int playerDeaths_Two;

    /// <summary>
    /// The second (remote) player died.
    /// </summary>
    public static void AddPlayerDeath_Two(RemotePlayer remotePlayer) {
        playerDeaths_Two++;
    }

}
