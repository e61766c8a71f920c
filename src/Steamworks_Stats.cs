using Steamworks;

/// <summary>
/// Unlocks Steam achievements.
/// </summary>
public static class Steamworks_Stats {

    /// <summary>
    /// Unlocks the achievement unless it is unlocked already.
    /// </summary>
    public static void TryAchievement(string achievementId) {
        bool achieved;
        SteamUserStats.GetAchievement(achievementId, out achieved);
        if (achieved) return;
        SteamUserStats.SetAchievement(achievementId);
        SteamUserStats.StoreStats();
    }

}
