using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The battle scene's handler. It sets up the battle's lists when the scene starts, spawns the two
/// armies of mapArmiesFighting around their headquarters, gives the heroes their squads, sends the
/// battle's ticks (First_Tick, then Time_Tick_10 every ten seconds) and the units' full states, and
/// holds the prefabs, layer masks, unique ids and footstep sound switches the battle's objects share.
/// </summary>
public class GameHandler : MonoBehaviour {

    public const float TIME_TICK_10 = 10f;
    /// <summary>
    /// With authority, every unit's full state goes to the peer this often, unreliably: a lost one
    /// is followed by the next.
    /// </summary>
    public const float UNIT_FULL_STATE_INTERVAL = 1f;

    public static Transform pfEnemy_Minion;
    public static Transform pfEnemy_Arrow;
    public static Transform pfEnemy_Shielder;
    public static Transform pfEnemy_Stunner;
    public static Transform pfEnemy_Trapper;
    public static Transform pfEnemy_Cart;
    public static Transform pfFriendly_Minion;
    public static Transform pfFriendly_Arrow;
    public static Transform pfFriendly_Shielder;
    public static Transform pfFriendly_Stunner;
    public static Transform pfFriendly_Trapper;
    public static Transform pfEnemy_DeadBody;
    public static Transform pfObject_Arrow;
    public static Transform pfObject_StunRock;
    public static Transform pfHero;
    public static Transform pfRemotePlayer;

    /// <summary>
    /// The node the battle is fought for and the armies fighting it, set before the scene loads.
    /// </summary>
    public static OvermapNode overmapNode;
    public static MapArmiesFighting mapArmiesFighting;

    /// <summary>
    /// Enemy units in the middle of an attack, which the player can counter.
    /// </summary>
    public static List<ICounterable> counterList;

    public static int layerMaskObstacles = 1 << 8;
    public static int layerMaskPathBlockers = (1 << 8) | (1 << 9);
    public static int layerMaskExceptObjects = ~(1 << 10);

    public static MyUtils.DelVoid footstepsSoundPauseFunc;
    public static MyUtils.DelVoid footstepsSoundResumeFunc;
    private static bool footstepsSoundPaused;

    /// <summary>
    /// Stand-in state of the camera shake and of the effects camera overlay: they count down, nothing is drawn.
    /// </summary>
    public static float cameraShakeIntensity;
    public static float cameraShakeTimer;
    public static float effectsCameraTimer;

    private static ushort lastUniqueId;

    /// <summary>
    /// The soldiers each army of the battle spawned, so that it keeps only its survivors.
    /// </summary>
    private static Dictionary<Army, List<Unit>> armyUnitListDictionary = new Dictionary<Army, List<Unit>>();

    /// <summary>
    /// When the battle's node takes player reinforcements, the player fields this many soldiers
    /// at the start and the rest of his army arrives at his headquarters in groups of this size, one
    /// every ten seconds.
    /// </summary>
    public const int REINFORCEMENTS_AMOUNT = 20;
    /// <summary>
    /// The player's soldiers still to arrive; the battle is not lost while some are.
    /// </summary>
    public static int playerReinforcementsLeft;

    private bool firstTickDone;
    private float timeTick10Timer;
    private float unitFullStateTimer;
    private Squad playerSquad;

    private void Awake() {
        Unit.Init_Static();
        Hero.Init_Static();
        RemotePlayer.Init_Static();
        Headquarters.Init_Static();
        CapturePoint.Init_Static();
        Building.Init_Static();
        MapResults.Init();
        counterList = new List<ICounterable>();
        footstepsSoundPauseFunc = null;
        footstepsSoundResumeFunc = null;
        footstepsSoundPaused = false;
        lastUniqueId = 0;
        playerReinforcementsLeft = 0;
        armyUnitListDictionary.Clear();
        GameHandlerLogic_Multiplayer_Defense.playerDeaths_Two = 0;
        timeTick10Timer = TIME_TICK_10;
    }

    private void Start() {
        GameState.GameScene_Loaded();
        if (overmapNode.type == OvermapNode.Type.Tutorial) GameState_Tutorial.Begin();
        playerSquad = new Squad(Player.instance);
        if (mapArmiesFighting != null) {
            SpawnArmy(mapArmiesFighting.myArmy, false);
            SpawnArmy(mapArmiesFighting.enemyArmy, true);
        }
        foreach (Hero hero in Hero.instanceList) {
            if (!hero.IsEnemy()) hero.SetPlayerSquad(playerSquad);
        }
        if (Multiplayer.IsActive()) SpawnRemotePlayer();
    }

    /// <summary>
    /// The other peer's player, beside this one. Its upgrades are not sent: it has a new player's
    /// stats and every combo at the top level, which a multiplayer game's 999 points can buy.
    /// </summary>
    private void SpawnRemotePlayer() {
        GameState.ComboInfo comboInfo = new GameState.ComboInfo();
        comboInfo.SetupMaxLevel();
        RemotePlayer remotePlayer = Instantiate(pfRemotePlayer, Player.instance.GetPosition(), Quaternion.identity).GetComponent<RemotePlayer>();
        remotePlayer.SetUniqueId(Multiplayer.GetPlayerUniqueId(!Multiplayer.HasAuthority()));
        remotePlayer.Init(new GameState.PlayerInfo(), comboInfo);
    }

    /// <summary>
    /// An Overmap_Hero's army comes with its hero and fills his follower squad first. The rest of
    /// each army follows the player (player's side) or roams the headquarters (enemy side).
    /// </summary>
    private void SpawnArmy(ArmyCombined armyCombined, bool isEnemy) {
        Vector3 basePosition = GetBasePosition(isEnemy);
        foreach (Army army in armyCombined.armyList) {
            Squad followerSquad = null;
            int followerSquadMax = 0;
            if (army.holder is Overmap_Hero overmapHero) {
                Hero hero = Instantiate(pfHero, basePosition, Quaternion.identity).GetComponent<Hero>();
                hero.SetOvermapHero(overmapHero);
                hero.SetSpawnPosition(basePosition);
                followerSquad = new Squad(hero);
                hero.SetFollowerSquad(followerSquad);
                followerSquadMax = hero.GetSquadUnitMaxAmount();
            }
            int soldierAmount = army.soldierAmount;
            if (army.holder.IsPlayer() && overmapNode.playerReinforcements) {
                playerReinforcementsLeft = Mathf.Max(0, soldierAmount - REINFORCEMENTS_AMOUNT);
                soldierAmount -= playerReinforcementsLeft;
            }
            armyUnitListDictionary[army] = new List<Unit>();
            for (int i = 0; i < soldierAmount; i++) {
                Unit unit = SpawnSoldier(i, isEnemy, basePosition);
                Squad squad = i < followerSquadMax ? followerSquad : isEnemy ? null : playerSquad;
                if (squad != null) squad.AddUnit(unit);
                unit.TeleportToBehaviourPosition();
                armyUnitListDictionary[army].Add(unit);
            }
        }
    }

    /// <summary>
    /// After the battle each army that fought keeps only its soldiers still alive, the player's also
    /// those still to arrive.
    /// </summary>
    public static void KeepSurvivors() {
        foreach (KeyValuePair<Army, List<Unit>> pair in armyUnitListDictionary) {
            pair.Key.soldierAmount = pair.Value.FindAll(unit => unit != null && !unit.IsDead()).Count + (pair.Key.holder.IsPlayer() ? playerReinforcementsLeft : 0);
        }
    }

    private static Vector3 GetBasePosition(bool isEnemy) {
        Headquarters headquarters = Headquarters.GetHeadquarters(isEnemy) as Headquarters;
        return headquarters != null ? headquarters.GetPosition() : new Vector3(isEnemy ? 150f : -150f, 0f);
    }

    /// <summary>
    /// The army's soldier number index, near basePosition. Every fourth soldier is an archer, on the
    /// player's side every fourth a shielder, the others minions. In a Wilderness or Convoy battle
    /// the enemy's hold the wilderness around their headquarters.
    /// </summary>
    private static Unit SpawnSoldier(int index, bool isEnemy, Vector3 basePosition) {
        Unit.Type type;
        int level;
        switch (index % 4) {
            default:
                type = isEnemy ? Unit.Type.Minion : Unit.Type.FMinion;
                level = isEnemy ? 1 : GameState.overmapUpgrades.GetMinionLevel();
                break;
            case 2:
                type = isEnemy ? Unit.Type.Minion : Unit.Type.FShielder;
                level = isEnemy ? 1 : GameState.overmapUpgrades.GetShielderLevel();
                break;
            case 3:
                type = isEnemy ? Unit.Type.Arrow : Unit.Type.FArrow;
                level = isEnemy ? 1 : GameState.overmapUpgrades.GetArrowLevel();
                break;
        }
        Vector3 spawnPosition = basePosition + MyUtils.GetRandomDir() * Random.Range(10f, 40f);
        bool wilderness = overmapNode.type == OvermapNode.Type.Wilderness || overmapNode.type == OvermapNode.Type.Convoy;
        return SpawnUnit(type, spawnPosition, isEnemy ? (wilderness ? Unit.BehaviourType.Wilderness : Unit.BehaviourType.Roamer) : Unit.BehaviourType.Squad, level);
    }

    /// <summary>
    /// The next group of the player's soldiers arrives at his headquarters and walks to him.
    /// </summary>
    private void SpawnPlayerReinforcements() {
        int amount = Mathf.Min(REINFORCEMENTS_AMOUNT, playerReinforcementsLeft);
        int index = GameState.playerInfo.GetArmy().soldierAmount - playerReinforcementsLeft;
        playerReinforcementsLeft -= amount;
        for (int i = index; i < index + amount; i++) {
            Unit unit = SpawnSoldier(i, false, GetBasePosition(false));
            playerSquad.AddUnit(unit);
            armyUnitListDictionary[GameState.playerInfo.GetArmy()].Add(unit);
        }
        Event_Speaker.Broadcast(Event_Trigger.HasIncomingReinforcements);
    }

    private void Update() {
        if (!firstTickDone) {
            firstTickDone = true;
            Event_Speaker.Broadcast(Event_Trigger.First_Tick);
        }
        timeTick10Timer -= Time.deltaTime;
        if (timeTick10Timer <= 0f) {
            timeTick10Timer += TIME_TICK_10;
            Event_Speaker.Broadcast(Event_Trigger.Time_Tick_10);
            if (playerReinforcementsLeft > 0 && !MapResults.IsMapOver()) SpawnPlayerReinforcements();
        }
        cameraShakeTimer = Mathf.Max(0f, cameraShakeTimer - Time.unscaledDeltaTime);
        effectsCameraTimer = Mathf.Max(0f, effectsCameraTimer - Time.unscaledDeltaTime);
        if (Multiplayer.IsActive()) Multiplayer_Both.ReceivePackets();
        if (Multiplayer.IsActive() && Multiplayer.HasAuthority()) {
            unitFullStateTimer -= Time.deltaTime;
            if (unitFullStateTimer <= 0f) {
                unitFullStateTimer += UNIT_FULL_STATE_INTERVAL;
                foreach (Unit unit in Unit.GetFullUnitList()) Multiplayer_Both.Send_UnitData(unit.GetNetwork_UnitFullState());
            }
        }
    }

    public static Unit SpawnUnit(Unit.Type type, Vector3 position, Unit.BehaviourType behaviourType, int level) {
        Unit unit = Instantiate(Unit.GetPrefab(type), position, Quaternion.identity).GetComponent<Unit>();
        unit.SetLevel(level);
        unit.SetBehaviourType(behaviourType);
        Multiplayer_Both.Send_UnitData_ServerOnly(unit.GetNetwork_UnitSpawn());
        return unit;
    }

    /// <summary>
    /// Units, heroes, players and buildings draw their ids from one counter, so that one id names
    /// one of them; 0 stands for none.
    /// </summary>
    public static ushort GetNextUniqueId() {
        lastUniqueId++;
        if (lastUniqueId == 0) lastUniqueId++;
        return lastUniqueId;
    }

    public static ushort GetNextUniqueId_Unit() {
        return GetNextUniqueId();
    }

    public static ushort GetNextUniqueId_Hero() {
        return GetNextUniqueId();
    }

    public static ITargetable GetITargetableWithUniqueId(ushort uniqueId) {
        if (uniqueId == 0) return null;
        Unit unit = Unit.GetUnitWithUniqueId(uniqueId);
        if (unit != null) return unit;
        Hero hero = Hero.GetInstanceWithUniqueId(uniqueId);
        if (hero != null) return hero;
        RemotePlayer remotePlayer = RemotePlayer.GetInstanceWithUniqueId(uniqueId);
        if (remotePlayer != null) return remotePlayer;
        if (Player.instance != null && Player.instance.GetUniqueId() == uniqueId) return Player.instance;
        foreach (Building building in Building.instanceList) {
            if (building.GetUniqueId() == uniqueId) return building;
        }
        return null;
    }

    public static void FootstepsSoundPause() {
        footstepsSoundPaused = true;
        footstepsSoundPauseFunc?.Invoke();
    }

    public static void FootstepsSoundResume() {
        footstepsSoundPaused = false;
        footstepsSoundResumeFunc?.Invoke();
    }

    public static bool CanPlayFootstepsSound() {
        return !footstepsSoundPaused;
    }

    /// <summary>
    /// Stand-in: keeps the strongest running shake and its time left.
    /// </summary>
    public static void ShakeCamera(float intensity, float duration) {
        if (cameraShakeTimer <= 0f || intensity > cameraShakeIntensity) cameraShakeIntensity = intensity;
        cameraShakeTimer = Mathf.Max(cameraShakeTimer, duration);
    }

    /// <summary>
    /// Stand-in: the effects camera (layer 13) shows for duration, fading in over fadeTime.
    /// </summary>
    public static void EffectsCamera_Enable(float duration, float fadeTime) {
        effectsCameraTimer = duration;
    }

    /// <summary>
    /// The versions after the one of the save being loaded (SaveLoad.versions), whose fixes it still
    /// needs; empty when no save is loading.
    /// </summary>
    public static List<string> GetPreviousSaveVersions() {
        List<string> previousSaveVersions = new List<string>();
        if (SaveLoad.loadingVersion == null) return previousSaveVersions;
        int index = System.Array.IndexOf(SaveLoad.versions, SaveLoad.loadingVersion);
        for (int i = index + 1; i < SaveLoad.versions.Length; i++) previousSaveVersions.Add(SaveLoad.versions[i]);
        return previousSaveVersions;
    }

}
