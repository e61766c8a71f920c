using System.Collections.Generic;

/// <summary>
/// The battle's results: the enemy's deaths, the player's kills, each overmap hero's kills and
/// deaths, and the experience animation the last level-up left. The map is over once the last unit
/// of one side died (won, or lost); the battle then ends (MapOver).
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

    private static int enemyDeaths;
    private static int playerKills;
    public static Dictionary<Overmap_Hero, int> overmapHeroKills = new Dictionary<Overmap_Hero, int>();
    public static Dictionary<Overmap_Hero, int> overmapHeroDeaths = new Dictionary<Overmap_Hero, int>();
    private static bool mapOver;

    /// <summary>
    /// Called when a battle scene starts.
    /// </summary>
    public static void Init() {
        enemyDeaths = 0;
        playerKills = 0;
        overmapHeroKills.Clear();
        overmapHeroDeaths.Clear();
        mapOver = false;
        Event_Speaker.Add_Listener(Event_Callback, "MapResults");
    }

    private static void Event_Callback(Event_Trigger trigger, object obj) {
        if (trigger == Event_Trigger.UnitDied_ByPlayer && ((Unit)((object[])obj)[0]).IsEnemy()) playerKills++;
        if (trigger == Event_Trigger.UnitDied_ByHero) ((Hero)((object[])obj)[1]).AddKill();
    }

    public static void Trigger(Type type) {
        switch (type) {
            case Type.EnemyDeath:
                enemyDeaths++;
                if (Unit.enemyList.Count == 0 && !mapOver) MapOver(true);
                break;
            case Type.FriendlyDeath:
                // The tutorial battle, where the player cannot be hurt, cannot be lost either, nor
                // one whose player reinforcements are still to arrive.
                if (Unit.friendlyList.Count == 0 && !mapOver && !GameState_Tutorial.active && GameHandler.playerReinforcementsLeft == 0) MapOver(false);
                break;
        }
    }

    /// <summary>
    /// The player earns the battle's experience (his own kills count full, the others' half); a few
    /// seconds later each army keeps its survivors, the node goes to the winner and the overmap comes back. A multiplayer battle,
    /// fought for no node, goes back to the multiplayer menu.
    /// </summary>
    private static void MapOver(bool playerWon) {
        mapOver = true;
        GameState.playerInfo.CalculatePlayerExperience(playerKills, enemyDeaths - playerKills);
        FunctionTimer.NewTimer(delegate () {
            if (Multiplayer.IsActive()) {
                Loader.Load("MultiplayerMenu");
                return;
            }
            GameHandler.KeepSurvivors();
            GameHandler.overmapNode.OvermapBattleOver(playerWon);
            Loader.Load("Overmap");
        }, 3f);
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
