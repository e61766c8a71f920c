using System.Collections.Generic;

/// <summary>
/// The battle's results: the deaths on each side, each overmap hero's kills and deaths, and the
/// experience animation the last level-up left. The map is over once no enemy unit is left.
/// </summary>
public static class MapResults {

    public enum Type {
        EnemyDeath,
        FriendlyDeath,
    }

    /// <summary>
    /// What the player's last experience gain did, for the results screen's animation.
    /// </summary>
    public class ExperienceAnim {
        public int startLevelExp;
        public int startLevel;
        public int lastLevel;
        public int comboPoints;
        public int upgradePoints;
        public string extraMessage = "";
    }

    public static ExperienceAnim experienceAnim;

    public static int enemyDeaths;
    public static int friendlyDeaths;
    public static Dictionary<Overmap_Hero, int> overmapHeroKills = new Dictionary<Overmap_Hero, int>();
    public static Dictionary<Overmap_Hero, int> overmapHeroDeaths = new Dictionary<Overmap_Hero, int>();
    private static bool mapOver;

    /// <summary>
    /// Called when a battle scene starts.
    /// </summary>
    public static void Init() {
        enemyDeaths = 0;
        friendlyDeaths = 0;
        overmapHeroKills.Clear();
        overmapHeroDeaths.Clear();
        mapOver = false;
    }

    public static void Trigger(Type type) {
        switch (type) {
            case Type.EnemyDeath:
                enemyDeaths++;
                if (Unit.enemyList.Count == 0) mapOver = true;
                break;
            case Type.FriendlyDeath:
                friendlyDeaths++;
                break;
        }
    }

    public static bool IsMapOver() {
        return mapOver;
    }

    public static void AddDeathOvermapHero(Overmap_Hero overmapHero) {
        overmapHeroDeaths.TryGetValue(overmapHero, out int deaths);
        overmapHeroDeaths[overmapHero] = deaths + 1;
    }

    public static void AddKillOvermapHero(Overmap_Hero overmapHero) {
        overmapHeroKills.TryGetValue(overmapHero, out int kills);
        overmapHeroKills[overmapHero] = kills + 1;
    }

}
