/*
 * Builds the battle scene in the order its components need. It first sets a default game state and
 * target node when none were set, then stores the templates in GameHandler's static fields. It
 * then adds GameHandler itself, the SpriteHolder with its effect templates, the map, the siege
 * layout for a castle, the player and, for a battle started on its own, the heroes and units.
 * Windows go under an inactive canvas, and the Loader_Callback comes last. Root objects made with
 * Build.Obj are active, so each Awake runs as its component is added; that is why the templates
 * are stored first.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// "GameScene": the battle. The GameHandler (first, it sets up the battle's lists) with its prefabs,
/// the SpriteHolder and the dead bodies' mesh, a headquarters and capture points for each side, the
/// castle's layout when the battle is a siege, the Player, the canvas with the battle's windows and
/// the Loader_Callback. Started on its own (no armies set) it fights for an enemy village, with one
/// friendly and one enemy Hero and a few units of each kind.
/// </summary>
public static class Scene_GameScene {

    /// <summary>
    /// Friendly things sit at negative x and enemy ones at positive x: headquarters at -150 and
    /// 150, capture points at ±60.
    /// </summary>
    public static readonly Vector3 PlayerPosition = new Vector3(-100, 0);
    public static readonly Vector3 FriendlyHeroPosition = new Vector3(-110, 20);
    public static readonly Vector3 EnemyHeroPosition = new Vector3(120, 0);

    public static void Build() {
        // Lets the scene start directly: a campaign state is made only when none exists, and an
        // enemy village becomes the target when no node was chosen.
        if (GameState.playerInfo == null) GameState.Init(GameState.GameMode.Campaign);
        if (GameHandler.overmapNode == null) {
            OvermapNode node = new OvermapNode();
            node.type = OvermapNode.Type.Village;
            node.overmapNodeArmyHolder = new Overmap_NodeArmyHolder(node, true, 1);
            GameHandler.overmapNode = node;
        }
        GameHandler.pfEnemy_Minion = Prefabs_Units.Enemy_Minion();
        GameHandler.pfEnemy_Arrow = Prefabs_Units.Enemy_Arrow();
        GameHandler.pfEnemy_Shielder = Prefabs_Units.Enemy_Shielder();
        GameHandler.pfFriendly_Minion = Prefabs_Units.Friendly_Minion();
        GameHandler.pfFriendly_Arrow = Prefabs_Units.Friendly_Arrow();
        GameHandler.pfFriendly_Shielder = Prefabs_Units.Friendly_Shielder();
        GameHandler.pfEnemy_DeadBody = Prefabs_Units.Enemy_DeadBody();
        GameHandler.pfObject_Arrow = Prefabs_Units.Object_Arrow();
        GameHandler.pfObject_StunRock = Prefabs_Units.Object_StunRock();
        GameHandler.pfHero = Prefabs_Battle.Hero();
        GameHandler.pfRemotePlayer = Prefabs_Battle.RemotePlayer();

        // Added after every pf* field is set, so they are present when its Awake runs on this
        // active root object.
        global::Build.Obj("GameHandler").AddComponent<GameHandler>();
        SpriteHolder spriteHolder = global::Build.Obj("SpriteHolder").AddComponent<SpriteHolder>();
        spriteHolder.t_pfCombo_Shield = Prefabs_Battle.Combo_Shield();
        spriteHolder.t_pfEffect_BoostMinionsCircle = Prefabs_Battle.Effect_BoostMinionsCircle();
        spriteHolder.t_pfEffect_BoostMinionsFire = Prefabs_Battle.Effect_BoostMinionsFire();
        spriteHolder.t_pfEffect_Earthshatter = Prefabs_Battle.Effect_Earthshatter();
        global::Build.Obj("Mesh_Bodies").AddComponent<Generic_Mesh_Script>();

        // Built inactive and activated once all five children exist, so each Headquarters and
        // CapturePoint wakes with the whole map in place.
        GameObject map = global::Build.Obj("Map", null, false);
        Headquarters("Headquarters_Friendly", map.transform, new Vector3(-150, 0), false);
        Headquarters("Headquarters_Enemy", map.transform, new Vector3(150, 0), true);
        CapturePoint("CapturePoint_Friendly", map.transform, new Vector3(-60, 50), false);
        CapturePoint("CapturePoint_Enemy_1", map.transform, new Vector3(60, 50), true);
        CapturePoint("CapturePoint_Enemy_2", map.transform, new Vector3(60, -50), true);
        map.SetActive(true);
        // Called for every battle, so the siege flag is reset when the node is not a castle.
        CastleSiege(GameHandler.overmapNode);

        Object.Instantiate(Prefabs_Battle.Player(), PlayerPosition, Quaternion.identity);
        // Heroes and units are spawned only when no armies were handed over, as when the scene is
        // started on its own.
        if (GameHandler.mapArmiesFighting == null) {
            Hero(FriendlyHeroPosition, new Hero_Info(false, 3));
            Hero(EnemyHeroPosition, new Hero_Info(true, 3));
            // The two lines stand within each other's sight (130), so they close in and fight.
            GameHandler.SpawnUnit(Unit.Type.FMinion, new Vector3(-40, -20), Unit.BehaviourType.Lane, 1);
            GameHandler.SpawnUnit(Unit.Type.FArrow, new Vector3(-50, -30), Unit.BehaviourType.Lane, 1);
            GameHandler.SpawnUnit(Unit.Type.FShielder, new Vector3(-40, -40), Unit.BehaviourType.Lane, 1);
            GameHandler.SpawnUnit(Unit.Type.Minion, new Vector3(40, 10), Unit.BehaviourType.Lane, 1);
            GameHandler.SpawnUnit(Unit.Type.Minion, new Vector3(40, -10), Unit.BehaviourType.Lane, 1);
            GameHandler.SpawnUnit(Unit.Type.Arrow, new Vector3(60, 0), Unit.BehaviourType.Lane, 1);
        }

        // Windows are added under an inactive canvas, so their Awake runs only when it is
        // activated, with all their texts in place.
        GameObject canvas = global::Build.UI("Canvas", null, false);
        GameObject windowInfo = global::Build.UI("Window_Info", canvas.transform);
        global::Build.Text("DeadEnemies", windowInfo.transform);
        global::Build.Text("DeadFriendlies", windowInfo.transform);
        windowInfo.AddComponent<Window_Info>();
        GameObject heroInfoList = global::Build.UI("Window_HeroInfoList", canvas.transform);
        global::Build.Text("Text", heroInfoList.transform);
        heroInfoList.AddComponent<Window_HeroInfoList>();
        // Reuses the tutorial window that the overmap scene builds.
        Scene_Overmap.WindowTutorial(canvas.transform);
        canvas.SetActive(true);

        global::Build.Obj("Loader_Callback").AddComponent<Loader_Callback>();
    }

    /// <summary>
    /// A castle battle is a siege of the defender's headquarters: from there toward the attackers
    /// lie the throne room, the courtyard and the field outside, each with a side passage below. The
    /// defenders' gate stands between the field and the courtyard.
    /// </summary>
    private static void CastleSiege(OvermapNode node) {
        // Set for every node; a non-castle battle clears the flag and leaves the earlier lists as
        // they were.
        GameState_CastleSiege.active = node.type == OvermapNode.Type.Castle;
        if (!GameState_CastleSiege.active) return;
        GameState_CastleSiege.state = GameState_CastleSiege.State.Outside;
        Vector3 castle = new Vector3(node.IsEnemy() ? 150 : -150, 0);
        Vector3 toAttackers = new Vector3(node.IsEnemy() ? -1 : 1, 0);
        // For an enemy castle: castle (150,0) and toAttackers (-1,0), so the attackers head for
        // (10,30) and (10,-30).
        GameState_CastleSiege.attackerMoveToList = new List<Vector3> { castle + toAttackers * 140 + new Vector3(0, 30), castle + toAttackers * 140 + new Vector3(0, -30) };
        // Cleared first, so only these three locations are left of any earlier battle's entries.
        GameState_CastleSiege.defenderMoveToLists.Clear();
        GameState_CastleSiege.sidePassagePositions.Clear();
        // Distances from the castle toward the attackers; for the enemy castle, Outside centres at
        // x 50, Courtyard at 110 and ThroneRoom at 150, each with defender points 20 above and
        // below and a side passage 60 below.
        float[] distances = { 100, 40, 0 };
        GameState_CastleSiege.Location[] locations = { GameState_CastleSiege.Location.Outside, GameState_CastleSiege.Location.Courtyard, GameState_CastleSiege.Location.ThroneRoom };
        for (int i = 0; i < locations.Length; i++) {
            Vector3 center = castle + toAttackers * distances[i];
            GameState_CastleSiege.defenderMoveToLists[locations[i]] = new List<Vector3> { center + new Vector3(0, 20), center + new Vector3(0, -20) };
            GameState_CastleSiege.sidePassagePositions[locations[i]] = center + new Vector3(0, -60);
        }
        GameObject gate = global::Build.Obj("Building_Gate", null, false);
        // 70 toward the attackers: x 80 for the enemy castle, between the field centre at 50 and
        // the courtyard at 110.
        gate.transform.position = castle + toAttackers * 70;
        gate.AddComponent<SpriteRenderer>();
        // isEnemy is set while the gate is inactive, so the gate sees it when it wakes on
        // activation.
        gate.AddComponent<Building_Gate>().isEnemy = node.IsEnemy();
        gate.SetActive(true);
    }

    private static void Headquarters(string name, Transform parent, Vector3 position, bool isEnemy) {
        GameObject headquarters = global::Build.Obj(name, parent);
        headquarters.transform.position = position;
        headquarters.AddComponent<global::Headquarters>().isEnemy = isEnemy;
    }

    private static void CapturePoint(string name, Transform parent, Vector3 position, bool isEnemy) {
        GameObject capturePoint = global::Build.Obj(name, parent);
        capturePoint.transform.position = position;
        capturePoint.AddComponent<global::CapturePoint>().isEnemy = isEnemy;
    }

    private static void Hero(Vector3 position, Hero_Info heroInfo) {
        // The copy is active as soon as it is instantiated, so its info and spawn point are set
        // after its Awake has run.
        global::Hero hero = Object.Instantiate(GameHandler.pfHero, position, Quaternion.identity).GetComponent<global::Hero>();
        hero.SetHeroInfo(heroInfo);
        hero.SetSpawnPosition(position);
    }

}
