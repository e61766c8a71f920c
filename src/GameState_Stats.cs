using UnityEngine;

/// <summary>
/// The player's lifetime statistics, kept in PlayerPrefs as "Stats_" + type.
/// </summary>
public static class GameState_Stats {

    public enum Type {
        GoldGained,
        GoldSpent,
        MostGoldAtOnce,
        UnitsKilled,
        UnitsLost,
        ComboKills,
        KnightKilled,
        FriendlyKnightKilled,
        PlayerKnightsKilled,
    }

    public static void AddStats(Type type, int amount = 1) {
        PlayerPrefs.SetInt("Stats_" + type, PlayerPrefs.GetInt("Stats_" + type) + amount);
    }

    /// <summary>
    /// Keeps the highest value seen.
    /// </summary>
    public static void ReplaceStatsIfBetter(Type type, int amount) {
        if (amount > PlayerPrefs.GetInt("Stats_" + type)) PlayerPrefs.SetInt("Stats_" + type, amount);
    }

}
