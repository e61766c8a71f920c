/*
 * Boots the game scene and runs battle scenarios in an empty arena, stepping the engine one frame
 * at a time and checking what the units did. The constructor clears the static state, starts a
 * campaign, steps one frame and moves every unit and hero away, so each test spawns only its own
 * fighters through Spawn. RunUntil advances time while polling a condition. Results are read from
 * side effects: unit targets and stun state, the red flash of a hit body, static instance lists,
 * PlayerPrefs kill stats and the text that EngineLoop.Screen prints.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The battle units in the "GameScene": the kinds fight, shoot, use their level 2 skills, deflect,
/// get stunned, countered and knocked back; behaviours, target queries and the flung dead body.
/// Fights happen in an arena far from the scene's own units, heroes and player.
/// </summary>
public class UnitTests {

    /// <summary>
    /// All Spawn offsets are taken from this point. Isolated units sit at (3000 + 100·i, 3000),
    /// well away from it.
    /// </summary>
    private static readonly Vector3 Arena = new Vector3(0, 1000);

    /// <summary>
    /// xUnit builds a new instance for each test, so this setup runs before every test. Reset's
    /// PlayerPrefs.DeleteAll is why the kill and loss stats start at zero.
    /// </summary>
    public UnitTests() {
        TestScene.Reset();
        GameState.Init(GameState.GameMode.Campaign);
        Host.Start("GameScene", 1);
        // Isolate only moves units and heroes that exist at this point, and it is called with
        // nothing kept. The player is not moved, so tests that fight the player teleport it into
        // the arena themselves.
        EngineLoop.Step(Host.FrameTime);
        // The scene's own units and heroes fight near the middle.
        TestScene.Isolate();
    }

    /// <summary>
    /// x and y are offsets from Arena: Spawn(Minion, 60, 0) lands at (60, 1000). Level and
    /// behaviour pass straight through.
    /// </summary>
    private static Unit Spawn(Unit.Type type, float x, float y, int level = 0, Unit.BehaviourType behaviourType = Unit.BehaviourType.Lane) {
        return GameHandler.SpawnUnit(type, Arena + new Vector3(x, y), behaviourType, level);
    }

    /// <summary>Steps frames until the condition holds (true) or the seconds run out (false).</summary>
    private static bool RunUntil(System.Func<bool> condition, float seconds) {
        // The condition is checked before each step, so one that already holds returns without
        // advancing time. After the last step it is checked once more. RunUntil(() => false, s)
        // serves as a plain wait of about s seconds.
        for (float t = 0f; t < seconds; t += Host.FrameTime) {
            if (condition()) return true;
            EngineLoop.Step(Host.FrameTime);
        }
        return condition();
    }

    private static bool IsGone(Unit unit) {
        return unit == null || unit.IsDead();
    }

    /// <summary>A hit flashes the body red, fading back to white.</summary>
    private static bool IsFlashingRed(Unit unit) {
        // The green channel drops below 1 while the tint is away from white. A null unit reads as
        // not flashing.
        return unit != null && unit.transform.Find("Body").GetComponent<MeshRenderer>().material.color.g < 1f;
    }

    private static bool IsWalking(Unit unit) {
        return unit.GetComponent<UnitWalker>().IsWalking();
    }

    [Fact]
    public void Minions_ChaseAttackAndOneDiesLeavingABody() {
        // The body mesh must exist before the fight, because the death is checked as a quad added
        // to it.
        Generic_Mesh_Script bodies = new GameObject("Mesh_Bodies").AddComponent<Generic_Mesh_Script>();
        Unit enemy = Spawn(Unit.Type.Minion, 0, 0);
        Unit friendly = Spawn(Unit.Type.FMinion, 60, 0);

        Assert.True(RunUntil(() => enemy.GetTarget() == (ITargetable)friendly && friendly.GetTarget() == (ITargetable)enemy, .5f));
        Assert.True(RunUntil(() => Vector3.Distance(enemy.GetPosition(), friendly.GetPosition()) < 30f, 2f));
        Assert.True(RunUntil(() => IsFlashingRed(enemy) || IsFlashingRed(friendly), 4f));
        Assert.True(RunUntil(() => IsGone(enemy) || IsGone(friendly), 20f));
        // One more frame is stepped, so the assertions see the state a frame after the first
        // death.
        EngineLoop.Step(Host.FrameTime);
        // This holds only when exactly one of the two is gone.
        Assert.True(IsGone(enemy) != IsGone(friendly));
        Assert.Single(bodies.quadPositionList);
        // Material index 3 marks an enemy body and 0 a friendly one, going by which side died.
        Assert.Equal(IsGone(enemy) ? 0 : 3, bodies.quadMaterialList[0]);
        Assert.Equal(IsGone(enemy) ? 1 : 0, PlayerPrefs.GetInt("Stats_UnitsKilled"));
        Assert.Equal(IsGone(enemy) ? 0 : 1, PlayerPrefs.GetInt("Stats_UnitsLost"));
    }

    [Fact]
    public void EnemyMinion_HitsThePlayerByItsTablesPlayerEntry() {
        Player.instance.TeleportTo(Arena);
        Spawn(Unit.Type.Minion, 12, 0);
        int health = Player.instance.GetHealth();

        Assert.True(RunUntil(() => Player.instance.GetHealth() < health, 3f));
        // The first hit must take exactly 20 health, not just some.
        Assert.Equal(health - 20, Player.instance.GetHealth());
    }

    [Fact]
    public void Archers_ShootArrowsThatFlyToTheTargetAndHurtIt() {
        // Both directions run in one test. The friendly pair sits 400 higher, so the two pairs
        // stay apart.
        foreach ((Unit.Type archerType, Unit.Type targetType) in new[] { (Unit.Type.Arrow, Unit.Type.FMinion), (Unit.Type.FArrow, Unit.Type.Minion) }) {
            Unit archer = Spawn(archerType, 0, archerType == Unit.Type.Arrow ? 0 : 400);
            Unit target = Spawn(targetType, 120, archer.GetPosition().y - Arena.y);
            Object_Arrow arrow = null;
            // The arrow is captured inside the lambda: it is the one within 10 of the archer,
            // which is fresh off the bow.
            Assert.True(RunUntil(() => (arrow = Object_Arrow.instanceList.Find(a => Vector3.Distance(a.GetPosition(), archer.GetPosition()) < 10f)) != null, 3f));
            Assert.Equal(archer.IsEnemy(), arrow.IsFromEnemy());
            Assert.False(IsFlashingRed(target));
            Assert.True(RunUntil(() => IsFlashingRed(target), 1f));
            // Unity's == reports a destroyed object as null, so this checks that the arrow was
            // destroyed by the hit.
            Assert.True(arrow == null);
        }
    }

    [Fact]
    public void EnemyArcherLevel2_TripleShotHitsThreeTargets() {
        Unit archer = Spawn(Unit.Type.Arrow, 0, 0, 2);
        Unit[] friendlies = { Spawn(Unit.Type.FMinion, 110, 0), Spawn(Unit.Type.FMinion, 100, 50), Spawn(Unit.Type.FMinion, 100, -50) };
        var hit = new HashSet<Unit>();

        Assert.True(RunUntil(() => archer.transform.Find("SpecialAttack").gameObject.activeSelf, .5f));
        // Hits are collected across frames because the red flash fades, so a single check could
        // miss an earlier hit. The return value is ignored, and the count is asserted below.
        RunUntil(() => { foreach (Unit f in friendlies) if (IsFlashingRed(f)) hit.Add(f); return hit.Count == 3; }, 1.5f);

        Assert.Equal(3, hit.Count);
    }

    [Fact]
    public void EnemyMinionLevel2_ThrowsAStunRockThatStunsItsTarget() {
        Unit minion = Spawn(Unit.Type.Minion, 0, 0, 2);
        Unit friendly = Spawn(Unit.Type.FMinion, 70, 0);

        // Exactly one rock must appear, and the special-attack marker must be showing when it
        // does.
        Assert.True(RunUntil(() => Object_StunRock.instanceList.Count == 1, 1.5f));
        Assert.True(minion.transform.Find("SpecialAttack").gameObject.activeSelf);
        Assert.True(RunUntil(friendly.IsStunned, 1.5f));
        Assert.False(minion.IsStunned());
    }

    [Fact]
    public void Shielder_DeflectsTheArrowsShotAtIt() {
        Unit shielder = Spawn(Unit.Type.FShielder, 0, 0);
        Unit archer = Spawn(Unit.Type.Arrow, 120, 0);

        Object_Arrow arrow = null;
        Assert.True(RunUntil(() => (arrow = Object_Arrow.instanceList.Count > 0 ? Object_Arrow.instanceList[0] : null) != null, 3f));
        // The arrow first stops being counterable, then is destroyed, and the shielder must never
        // flash.
        Assert.True(RunUntil(() => !arrow.CanBeCountered(), 1f));
        Assert.True(RunUntil(() => arrow == null, 1f));
        Assert.False(IsFlashingRed(shielder));
    }

    [Fact]
    public void Counter_PrefersUnstunnedAttackers_StunsAndKnocksBack() {
        Player.instance.TeleportTo(Arena);
        Vector3 playerPosition = Player.instance.GetPosition();
        Unit near = Spawn(Unit.Type.Minion, 20, 0);
        // near is 20 away and far is 35 away, so near is the counter target while it is unstunned.
        Unit far = Spawn(Unit.Type.Minion, 0, 35);

        Assert.Same(near, Unit.GetPlayerCounterTarget());
        near.GetStunned();
        // A stunned unit gets priority 1 and loses to far, which is unstunned.
        Assert.Equal(1, near.GetCounterPriority());
        Assert.Same(far, Unit.GetPlayerCounterTarget());
        // A nearer stunned unit found after an unstunned one is not kept either.
        Unit nearer = Spawn(Unit.Type.Minion, 10, 0);
        nearer.GetStunned();
        Assert.Same(far, Unit.GetPlayerCounterTarget());

        far.GetCountered();
        Assert.True(far.IsStunned());
        // far was 35 away along +y, so the counter pushed it 10 further out, to 45.
        Assert.Equal(45f, Vector3.Distance(far.GetPosition(), playerPosition), 3);
        // The stun must last at least 5.9 s and end within the next 0.2 s.
        Assert.False(RunUntil(() => !far.IsStunned(), 5.9f));
        Assert.True(RunUntil(() => !far.IsStunned(), .2f));
    }

    [Fact]
    public void SwitchingToANearerTarget_ClaimsItAsAnAttacker() {
        Unit attacker = Spawn(Unit.Type.Minion, 0, 0);
        Unit first = Spawn(Unit.Type.FMinion, 60, 0, 0, Unit.BehaviourType.DoNothing);
        first.SetStopFindTarget(true);
        Assert.True(RunUntil(() => attacker.GetTarget() == (ITargetable)first, .5f));
        Unit nearer = Spawn(Unit.Type.FMinion, 55, 8, 0, Unit.BehaviourType.DoNothing);
        nearer.SetStopFindTarget(true);
        // Four other attackers have claimed it; the switch takes the fifth and last place.
        for (int i = 0; i < 4; i++) nearer.AddAttacker();

        Assert.True(RunUntil(() => attacker.GetTarget() == (ITargetable)nearer, 1f));
        // The four added claims plus the attacker's own fill all five places. first is freed when
        // the attacker leaves it.
        Assert.False(nearer.CanAddAttacker());
        Assert.True(first.CanAddAttacker());
    }

    [Fact]
    public void LevelsAndBoosts_SetSpeedAndAnimationRate() {
        Unit archer = Spawn(Unit.Type.FArrow, 0, 0, 2);
        UnitSkeleton skeleton = archer.transform.Find("Body").GetComponent<UnitSkeleton>();
        // At level 2, the friendly archer moves at 39 and animates at 1.6.
        Assert.Equal(39f, archer.GetMoveSpeed(), 3);
        Assert.Equal(1.6f, skeleton.frameRateMod, 3);

        archer.BoostMinion(1f);
        // A boost of 1 scales both by 1.5: 39 × 1.5 = 58.5 and 1.6 × 1.5 = 2.4.
        Assert.Equal(58.5f, archer.GetMoveSpeed(), 3);
        Assert.Equal(2.4f, skeleton.frameRateMod, 3);
        // Both values are back after 1.1 s, so the boost lasts no longer than that.
        RunUntil(() => false, 1.1f);
        Assert.Equal(39f, archer.GetMoveSpeed(), 3);
        Assert.Equal(1.6f, skeleton.frameRateMod, 3);
    }

    [Theory]
    [InlineData(Unit.BehaviourType.Lane)]
    [InlineData(Unit.BehaviourType.Manual)]
    [InlineData(Unit.BehaviourType.Defender)]
    [InlineData(Unit.BehaviourType.Roamer)]
    [InlineData(Unit.BehaviourType.Wilderness)]
    [InlineData(Unit.BehaviourType.Squad)]
    [InlineData(Unit.BehaviourType.FollowFollowable)]
    [InlineData(Unit.BehaviourType.ExtraCapturePointDefender)]
    public void Behaviours_TakeTheUnitToItsPlace(Unit.BehaviourType behaviourType) {
        Headquarters headquarters = (Headquarters)global::Headquarters.GetHeadquarters(true);
        // The two follower kinds use a friendly minion in the arena. The others spawn an enemy
        // minion 80 above the headquarters.
        bool followsPlayer = behaviourType == Unit.BehaviourType.Squad || behaviourType == Unit.BehaviourType.FollowFollowable;
        Unit unit = followsPlayer ? Spawn(Unit.Type.FMinion, 0, 0, 0, behaviourType)
            : GameHandler.SpawnUnit(Unit.Type.Minion, headquarters.GetPosition() + new Vector3(0, 80), behaviourType, 0);
        // For Lane the expected place stays at the spawn point, so arrival holds at once. The unit
        // must then stay there and stop walking.
        Vector3 place = unit.GetPosition();
        switch (behaviourType) {
            case Unit.BehaviourType.Manual:
                place += new Vector3(40, 0);
                unit.MoveTo(place);
                break;
            case Unit.BehaviourType.Defender: place = headquarters.GetDefenderPosition(unit); break;
            case Unit.BehaviourType.Roamer: place = headquarters.GetRoamPosition(unit, true); break;
            case Unit.BehaviourType.Wilderness: place = headquarters.GetWildernessPosition(unit); break;
            case Unit.BehaviourType.Squad:
                Player.instance.TeleportTo(unit.GetPosition() + new Vector3(-60, 0));
                Squad squad = new Squad(Player.instance);
                squad.AddUnit(unit);
                place = squad.GetUnitMoveTo(unit);
                break;
            case Unit.BehaviourType.FollowFollowable:
                Player.instance.TeleportTo(unit.GetPosition() + new Vector3(-100, 0));
                unit.SetFollowable(Player.instance);
                place = Player.instance.GetPosition();
                break;
            case Unit.BehaviourType.ExtraCapturePointDefender:
                GameObject capturePoint = new GameObject("ExtraCapturePoint");
                capturePoint.transform.position = unit.GetPosition() + new Vector3(50, 0);
                unit.SetExtraCapturePoint(capturePoint.AddComponent<ExtraCapturePoint>());
                place = capturePoint.GetComponent<ExtraCapturePoint>().GetRoamPosition(unit, true);
                break;
        }

        // A follower only has to get within 15 of the player. Every other kind has to get within
        // 5.
        float arrival = behaviourType == Unit.BehaviourType.FollowFollowable ? 15f : 5f;
        Assert.True(RunUntil(() => Vector3.Distance(unit.GetPosition(), place) <= arrival, 8f));
        EngineLoop.Step(Host.FrameTime);
        switch (behaviourType) {
            case Unit.BehaviourType.Roamer:
            case Unit.BehaviourType.ExtraCapturePointDefender:
                // The first spot is left at once for the next one.
                break;
            case Unit.BehaviourType.Wilderness:
                Assert.Equal(Unit.BehaviourType.Roamer, unit.behaviourType);
                break;
            default:
                // After a one-second wait the unit must still be near the place and standing.
                RunUntil(() => false, 1f);
                Assert.InRange(Vector3.Distance(unit.GetPosition(), place), 0f, arrival);
                Assert.False(IsWalking(unit));
                break;
        }
    }

    [Fact]
    public void Relocation_AttackersCrowdingATargetStopApart() {
        Unit target = Spawn(Unit.Type.FMinion, 0, 0);
        target.SetHealth(1000);
        List<Unit> attackers = new List<Unit>();
        // The attackers start almost on top of one another, at (60 + i, i).
        for (int i = 0; i < 4; i++) attackers.Add(Spawn(Unit.Type.Minion, 60 + i, i));

        // The return value is ignored. The loop below asserts the range and the spacing.
        RunUntil(() => attackers.TrueForAll(a => !IsWalking(a) && Vector3.Distance(a.GetPosition(), target.GetPosition()) < 30f), 5f);

        for (int i = 0; i < attackers.Count; i++) {
            Assert.InRange(Vector3.Distance(attackers[i].GetPosition(), target.GetPosition()), 0f, 30f);
            // Every pair must end at least STOP_DISTANCE apart.
            for (int j = 0; j < i; j++) Assert.True(Vector3.Distance(attackers[i].GetPosition(), attackers[j].GetPosition()) >= CameraMap.STOP_DISTANCE);
        }
    }

    [Fact]
    public void TargetQueries_FindTheNearestOfTheRightSide() {
        Unit enemyNear = Spawn(Unit.Type.Minion, 10, 0);
        Unit enemyFar = Spawn(Unit.Type.Arrow, 40, 0);
        Unit friendly = Spawn(Unit.Type.FMinion, -20, 0);
        Unit friendlyFar = Spawn(Unit.Type.FArrow, -60, 0);

        Assert.Same(enemyNear, Unit.GetEnemyTarget(Arena, 100f));
        Assert.Same(enemyFar, Unit.GetEnemyTarget(Arena, 100f, enemyNear));
        // enemyNear is spawned 10 away, and a radius of 10 is expected to find nothing.
        Assert.Null(Unit.GetEnemyTarget(Arena, 10f));
        Assert.Same(friendly, Unit.GetFriendlyTarget(Arena, 100f));
        // With friendly excluded, the next friendly out is friendlyFar, at 60.
        Assert.Same(friendlyFar, Unit.GetFriendlyTarget(Arena, 100f, new List<ITargetable> { friendly }, false));
        Assert.Same(friendly, Unit.GetClosestTargetUnit(Arena, 100f, false));
        Assert.Same(enemyNear, Unit.GetClosestTargetUnit(Arena, 100f, true));
        Assert.Equal(2, Unit.GetUnitsInsideAoeArea(Arena, 40f, true).Count);
        // Seen from (-30, 0) facing -x, friendly is 10 behind and friendlyFar is 30 ahead, so only
        // friendlyFar is inside the 40 range.
        Assert.Equal(new List<ITargetable> { friendlyFar }, Unit.GetUnitsInsideFovArea(Arena + new Vector3(-30, 0), new Vector3(-1, 0), 90f, 40f, false));
        Assert.Same(enemyFar, Unit.GetUnitWithUniqueId(enemyFar.GetUniqueId()));
        Assert.Same(GameHandler.pfFriendly_Shielder, Unit.GetPrefab(Unit.Type.FShielder));
        // An undefined type value falls back to the enemy minion prefab.
        Assert.Same(GameHandler.pfEnemy_Minion, Unit.GetPrefab((Unit.Type)99));

        enemyNear.Suicide();
        Assert.Same(enemyFar, Unit.GetEnemyTarget(Arena, 100f));
    }

    [Fact]
    public void PlayerTargetQueries_AutoAimAndUnitsBeforeThePlayer() {
        Vector3 playerPosition = Player.instance.GetPosition();
        Unit enemy = GameHandler.SpawnUnit(Unit.Type.Minion, playerPosition + new Vector3(50, 0), Unit.BehaviourType.Lane, 0);
        Unit friendly = GameHandler.SpawnUnit(Unit.Type.FMinion, playerPosition + new Vector3(0, 500), Unit.BehaviourType.Lane, 0);

        // Aiming +x finds the enemy 50 to the right. Aiming -x finds nothing.
        Assert.Same(enemy, Unit.GetClosestTarget(new Vector3(1, 0)));
        Assert.Null(Unit.GetClosestTarget(new Vector3(-1, 0)));
        // The player counts as a friendly target when it is the nearest.
        Assert.Same(Player.instance, Unit.GetFriendlyTarget(playerPosition + new Vector3(0, 5), 20f));
        Player.instance.TeleportTo(friendly.GetPosition() + new Vector3(0, -5));
        // The query point is 10 from the player and 15 from the unit, yet the unit wins.
        Assert.Same(friendly, Unit.GetFriendlyTargetPrioritizeUnits(Player.instance.GetPosition() + new Vector3(0, -10), 20f));
    }

    /// <summary>Where the flung body shows on the screen, or null when it shows nowhere.</summary>
    private static Vector3? DeadBodyOnScreen() {
        // A line reads "…pos=(x, y)". The closing bracket is trimmed and the rest is split at the
        // comma. The invariant culture keeps the dot as the decimal mark in any locale. Only the
        // first matching line counts.
        const string prefix = "Enemy_DeadBody(Clone)/Body  pos=(";
        foreach (string line in EngineLoop.Screen().Split('\n')) {
            if (!line.StartsWith(prefix)) continue;
            string[] xy = line.Substring(prefix.Length).TrimEnd(')').Split(',');
            return new Vector3(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture));
        }
        return null;
    }

    [Fact]
    public void SlashingComboKill_FlingsTheBodyOffThePlayer_ItBleedsThenIsGone() {
        Generic_Mesh_Script bodies = new GameObject("Mesh_Bodies").AddComponent<Generic_Mesh_Script>();
        Unit enemy = Spawn(Unit.Type.Minion, 10, 0);
        enemy.SetStopFindTarget(true);
        Player.instance.TeleportTo(Arena);
        int blood = Blood_Handler.bloodSpawned;

        // A 360° whirlwind of range 30 reaches the enemy standing 10 to the right.
        Unit.PlayerComboAttack(Arena, Player.Combo.Whirlwind, new Vector3(1, 0), 360f, 30f);
        EngineLoop.Step(Host.FrameTime);
        Assert.True(IsGone(enemy));
        // After one frame the body is already past the spot where the enemy stood.
        Assert.True(DeadBodyOnScreen().Value.x > Arena.x + 10f);
        RunUntil(() => false, .3f);
        Assert.True(DeadBodyOnScreen().Value.x > Arena.x + 60f);
        // At least 6 × 9 = 54 new blood spawns are expected while the body flies.
        Assert.True(Blood_Handler.bloodSpawned >= blood + 6 * 9);
        RunUntil(() => false, .3f);
        Assert.Null(DeadBodyOnScreen());
        // Unlike an ordinary death, this kill leaves no quad in the body mesh.
        Assert.Empty(bodies.quadPositionList);
    }

}
