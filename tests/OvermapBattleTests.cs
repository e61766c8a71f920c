using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Overmap battles: the knights standing at an attacked place join its battle, roamers are
/// attacked on a Wilderness node of their own, and every army that fought keeps only its survivors.
/// </summary>
public class OvermapBattleTests {

    /// <summary>A new game plus campaign (no story forcing the first attacks) on the "Overmap" scene.</summary>
    private static void OpenOvermap() {
        TestScene.Reset();
        GameState.Init(GameState.GameMode.NewGamePlus);
        Overmap.SpawnInitialHeroes(Overmap.Map.Large);
        Host.Start("Overmap", 1);
        Host.Run("wait 1");
    }

    /// <summary>The cursor on the spot, then select (twice: a node's info window, then its attack).</summary>
    private static void SelectAt(Vector2 spot, int presses) {
        OvermapControls.cursorPosition = spot;
        for (int i = 0; i < presses; i++) Host.Run("press Return");
        Host.Run("wait 10");
        Assert.Equal("GameScene", Loader.GetActiveScene());
    }

    private static void KillAll(System.Collections.Generic.IEnumerable<Unit> units) {
        foreach (Unit unit in units.ToArray()) {
            while (!unit.IsDead()) unit.Damage(Player.GamepadButton.All, Player.instance);
        }
    }

    [Fact]
    public void Attack_KnightsAtTheNodeJoinTheirSides() {
        OpenOvermap();
        OvermapNode village = Overmap.regionList[3].nodeList[0];
        Overmap_Hero friendly = new Overmap_Hero(village.position + new Vector2(10, 0), false, 20, Overmap.regionList[0], 1);
        Overmap_Hero enemy = new Overmap_Hero(village.position - new Vector2(30, 0), true, 30, Overmap.regionList[3], 2);
        Overmap.heroList.Add(friendly);
        Overmap.heroList.Add(enemy);
        SelectAt(village.position, 2);

        // The two knights at the main castle stay out of it.
        Assert.Equal(2, Hero.instanceList.Count);
        Assert.Same(friendly.heroInfo, Hero.instanceList.Single(hero => !hero.IsEnemy()).heroInfo);
        Assert.Same(enemy.heroInfo, Hero.instanceList.Single(hero => hero.IsEnemy()).heroInfo);
        Assert.Equal(40 + 30, Unit.enemyList.Count);
        Assert.Equal(GameHandler.REINFORCEMENTS_AMOUNT + 20, Unit.friendlyList.Count);
        // What the knight kills counts as his.
        Hero knight = Hero.instanceList.Single(hero => !hero.IsEnemy());
        Unit victim = Unit.enemyList[0];
        while (!victim.IsDead()) victim.Damage(knight, knight.GetDamageInfo());
        Assert.Equal(1, MapResults.overmapHeroKills[friendly]);
    }

    [Fact]
    public void SelectRoamer_WildernessBattle_BeatenRoamerLeavesTheMap() {
        OpenOvermap();
        Overmap_Roamer roamer = Overmap.regionList[0].castle.roamerList[0];
        roamer.position = new Vector2(1000, 100);
        roamer.SetRoamPosition(roamer.position);
        SelectAt(roamer.position, 1);

        Assert.Equal(OvermapNode.Type.Wilderness, GameHandler.overmapNode.type);
        Assert.Same(GameHandler.overmapNode, Overmap.temporaryNode);
        Assert.Equal(20, Unit.enemyList.Count);
        Assert.All(Unit.enemyList, unit => Assert.Equal(Unit.BehaviourType.Wilderness, unit.behaviourType));
        KillAll(Unit.enemyList);
        Host.Run("wait 100");
        Assert.Equal("Overmap", Loader.GetActiveScene());
        Assert.DoesNotContain(roamer, Overmap.roamerList);
        Assert.DoesNotContain(roamer, Overmap.regionList[0].castle.roamerList);
        Assert.Null(Overmap.temporaryNode);
    }

    [Fact]
    public void BattleOver_EachArmyKeepsItsSurvivors() {
        OpenOvermap();
        GameState.playerInfo.GetArmy().soldierAmount = 30;
        OvermapNode village = Overmap.regionList[3].nodeList[0];
        Overmap_Hero friendly = new Overmap_Hero(village.position, false, 20, Overmap.regionList[0], 1);
        Overmap.heroList.Add(friendly);
        SelectAt(village.position, 2);

        // The player's first soldiers spawn first; ten more were still to arrive.
        KillAll(Unit.friendlyList.Take(5));
        KillAll(Unit.enemyList);
        Host.Run("wait 100");
        Assert.Equal("Overmap", Loader.GetActiveScene());
        Assert.Equal(25, GameState.playerInfo.GetArmy().soldierAmount);
        Assert.Equal(20, friendly.GetArmy().soldierAmount);
        // The village's garrison fell; taken, it starts at full strength under the player.
        Assert.False(village.IsEnemy());
        Assert.Equal(village.armySoldierAmountMax, village.GetArmy().soldierAmount);
    }

}
