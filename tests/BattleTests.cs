/*
 * Runs whole battles through the same text commands the host accepts. The constructor resets the
 * engine and game state. Each test then loads GameScene with Host.Start, advances frames with
 * "wait N" and feeds keys with "press" and "hold" lines through Host.Run. Most tests place the
 * units they care about, pass them to TestScene.Isolate, and move the player far away or call
 * Wait(999f) on heroes that should stay out of the way. Results are read from game objects, the
 * transforms under each hero, the lines EngineLoop.Screen prints and the PlayerPrefs statistics
 * counters. The polling helpers advance one frame at a time up to a cap, so behaviour that never
 * happens fails an assertion instead of hanging.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Battles on the host's "GameScene": the heroes' set-up, orders, fighting, death and
/// respawn, team queries and prompts; the player's sword on units and heroes, counter, combos and
/// death, driven by typed keys.
/// </summary>
public class BattleTests {

    /// <summary>
    /// xUnit builds a new instance for every test, so this runs before each one: the engine loop,
    /// the test scene and a campaign GameState are all reset, because the game's statics would
    /// otherwise carry over between tests in the same process.
    /// </summary>
    public BattleTests() {
        EngineLoop.Reset();
        TestScene.Reset();
        GameState.Init(GameState.GameMode.Campaign);
    }

    /// <summary>
    /// Lines run strictly in order, so "press K", "wait 1" is a key press followed by one frame.
    /// </summary>
    private static void Run(params string[] lines) {
        foreach (string line in lines) Host.Run(line);
    }

    /// <summary>Loads the battle and runs its first frame (Start, First_Tick).</summary>
    private static void StartBattle() {
        Host.Start("GameScene", 1);
        Run("wait 1");
    }

    /// <summary>Loads the siege of an enemy castle.</summary>
    private static void StartCastleBattle() {
        // The castle node is put on GameHandler before StartBattle loads the scene, and the siege
        // tests then expect exactly one Building_Gate and use GameState_CastleSiege positions.
        OvermapNode castle = new OvermapNode();
        castle.type = OvermapNode.Type.Castle;
        castle.overmapNodeArmyHolder = new Overmap_NodeArmyHolder(castle, true, 1);
        GameHandler.overmapNode = castle;
        StartBattle();
    }

    private static Hero EnemyHero() {
        // First throws InvalidOperationException when no hero matches, so a scene without an enemy
        // hero fails here.
        return Hero.instanceList.First(hero => hero.IsEnemy());
    }

    private static Hero FriendlyHero() {
        return Hero.instanceList.First(hero => !hero.IsEnemy());
    }

    private static Unit Spawn(Unit.Type type, Vector3 position, bool findTargets) {
        // With findTargets false the unit is passed true for SetStopFindTarget; the tests use such
        // units as targets that should only be hit.
        Unit unit = GameHandler.SpawnUnit(type, position, Unit.BehaviourType.Lane, 1);
        unit.SetStopFindTarget(!findTargets);
        return unit;
    }

    private static string Press(Player.GamepadButton button) {
        // X maps to J and any other button to K; for example Press(GamepadButton.Y) gives "press
        // K".
        return button == Player.GamepadButton.X ? "press J" : "press K";
    }

    private static Player.GamepadButton Other(Player.GamepadButton button) {
        // Any button other than X becomes X, so this is only meaningful for the two face buttons
        // the sequences use.
        return button == Player.GamepadButton.X ? Player.GamepadButton.Y : Player.GamepadButton.X;
    }

    /// <summary>The hero's health bar fill, health over max health.</summary>
    private static float HealthBar(Hero hero) {
        // Find returns null for a missing child, so a renamed bar makes this throw a
        // NullReferenceException rather than return a wrong value.
        return hero.transform.Find("HPBar").Find("HPBarIn").localScale.x;
    }

    private static List<float> PromptAlphas(Hero hero) {
        List<float> alphas = new List<float>();
        // Prompts are read in child order, so index 0 is the first button of the sequence.
        foreach (Transform prompt in hero.transform.Find("HealthButtons")) {
            alphas.Add(prompt.GetComponent<SpriteRenderer>().color.a);
        }
        return alphas;
    }

    /// <summary>The text shown at that path on the screen.</summary>
    private static string Text(string path) {
        // The two spaces after the path keep a parent path from matching a child's line. For
        // example, the line for Canvas/Window_Info/DeadEnemies with text="1" yields "1", and 6
        // skips the six characters of text=" before the value.
        string line = EngineLoop.Screen().Split('\n').First(l => l.StartsWith(path + "  "));
        int start = line.IndexOf("text=\"") + 6;
        return line.Substring(start, line.IndexOf('"', start) - start);
    }

    /// <summary>
    /// Returns 0 if the condition already holds, and maxFrames if it never holds. A caller's range
    /// check then fails instead of looping forever.
    /// </summary>
    private static int FramesUntil(System.Func<bool> condition, int maxFrames) {
        int frames = 0;
        while (frames < maxFrames && !condition()) {
            Run("wait 1");
            frames++;
        }
        return frames;
    }

    private static bool RunUntil(System.Func<bool> condition, int maxFrames) {
        // The condition is checked once more after the loop, so a change on the very last allowed
        // frame still counts.
        for (int i = 0; i < maxFrames && !condition(); i++) Run("wait 1");
        return condition();
    }

    // ---------------------------------------------------------------- heroes

    [Fact]
    public void HeroSetUp_TakesItsStatsFromHeroInfo_AndTheFriendlyOneFollowsThePlayersSquad() {
        StartBattle();
        Hero hero = Object.Instantiate(GameHandler.pfHero, new Vector3(0, 200), Quaternion.identity).GetComponent<Hero>();
        Hero_Info heroInfo = new Hero_Info(true, 5);
        hero.SetHeroInfo(heroInfo);

        // The bar widens by one unit per 8 health: a hero with 40 health gets a scale of 5,
        // compared to 3 decimals.
        Assert.Equal(heroInfo.health / 8f, hero.transform.Find("HPBar").localScale.x, 3);
        Assert.Equal(heroInfo.GetName(), hero.transform.Find("HeroName").GetComponent<TextMesh>().text);
        Assert.Equal(heroInfo.heroHealthSize, hero.GetHealthButtonList().Count);
        Assert.Equal(heroInfo.squadMaxUnitAmount, hero.GetSquadUnitMaxAmount());
        Assert.Same(hero, GameHandler.GetITargetableWithUniqueId(hero.GetUniqueId()));

        Hero friendlyHero = FriendlyHero();
        TestScene.Isolate(friendlyHero, hero);
        // The new hero is told to wait so that it does not draw the friendly hero into a fight
        // while the friendly hero follows the squad.
        hero.Wait(999f);
        Squad playerSquad = new Squad(Player.instance);
        // The friendly hero has up to 300 frames to get within 6 units of the spot the player's
        // squad assigns it.
        Assert.True(RunUntil(() => Vector3.Distance(friendlyHero.GetPosition(), playerSquad.GetHeroMoveTo(friendlyHero)) < 6f, 300));
    }

    [Fact]
    public void HeroOrders_ADefenderWithoutPointsPatrols_ThenTheTickSendsItToThePointItRetook() {
        Host.Start("GameScene", 1);
        // Clearing isEnemy before the first frame means the defender starts with no point of its
        // own to hold.
        foreach (CapturePoint capturePoint in CapturePoint.instanceList) capturePoint.isEnemy = false;
        Run("wait 1");
        Hero hero = EnemyHero();
        TestScene.Isolate(hero);
        Player.instance.TeleportTo(new Vector3(-3000, 0));
        // The points are sorted by distance in ascending order and Last takes the farthest one, so
        // the later arrival proves the hero travelled.
        CapturePoint retaken = CapturePoint.instanceList.Where(capturePoint => capturePoint.name.StartsWith("CapturePoint_Enemy"))
            .OrderBy(capturePoint => Vector3.Distance(hero.GetPosition(), capturePoint.GetPosition())).Last();
        Assert.True(Vector3.Distance(hero.GetPosition(), retaken.GetPosition()) > 60f);

        retaken.isEnemy = true;
        // One frame passes between the flip and the broadcast, then the 10-second tick is sent by
        // hand instead of waiting for it.
        Run("wait 1");
        Event_Speaker.Broadcast(Event_Trigger.Time_Tick_10);

        Assert.True(RunUntil(() => Vector3.Distance(hero.GetPosition(), retaken.GetPosition()) < 36f, 300));
    }

    [Fact]
    public void HeroOrders_InACastleSiege_TheDefenderComesOutThroughTheSidePassage() {
        StartCastleBattle();
        Hero defender = EnemyHero();
        TestScene.Isolate(defender);
        Player.instance.TeleportTo(new Vector3(-3000, 0));
        Vector3 courtyardPassage = GameState_CastleSiege.GetHeroSidePassagePosition(GameState_CastleSiege.Location.Courtyard);

        Assert.True(RunUntil(() => Vector3.Distance(defender.GetPosition(), courtyardPassage) < 15f, 300));
        Run("wait 1");
        Event_Speaker.Broadcast(Event_Trigger.Time_Tick_10);

        // Assert.Equal uses Vector3.Equals, which compares components exactly, so the defender
        // must be placed on the outside passage by the tick rather than walk there.
        Assert.Equal(GameState_CastleSiege.GetHeroSidePassagePosition(GameState_CastleSiege.Location.Outside), defender.GetPosition());
        List<Vector3> outside = GameState_CastleSiege.GetDefenderMoveToList(GameState_CastleSiege.Location.Outside);
        Assert.True(RunUntil(() => outside.Any(position => Vector3.Distance(defender.GetPosition(), position) < 15f), 300));
    }

    [Fact]
    public void CastleSiege_AnAttackerBreaksTheDefendersGateFromItsSlot_ThenTheFightMovesIntoTheCourtyard() {
        StartCastleBattle();
        // Single throws unless the siege scene holds exactly one building.
        Building_Gate gate = (Building_Gate)Building.instanceList.Single();
        TestScene.Isolate();
        Player.instance.TeleportTo(new Vector3(-3000, 0));
        // The attacker starts 60 units left of the gate and looks for targets, so it has to find
        // the gate by itself.
        Unit attacker = Spawn(Unit.Type.FMinion, gate.GetPosition() + new Vector3(-60, 0), true);

        Assert.True(RunUntil(() => gate.IsDead(), 1800));
        // Besides killing the gate, the attacker must have fought from within 14 units of the slot
        // the gate gives it.
        Assert.True(Vector3.Distance(attacker.GetPosition(), gate.GetUnitAttackPosition(attacker, true)) <= 14f);
        Assert.Equal(GameState_CastleSiege.State.Courtyard, GameState_CastleSiege.state);
    }

    [Fact]
    public void HeroFighting_ChasesATarget_SlashesInItsConeAndKillsIt() {
        StartBattle();
        Hero hero = EnemyHero();
        hero.TeleportTo(new Vector3(0, 200));
        Unit target = Spawn(Unit.Type.FMinion, new Vector3(60, 200), false);
        TestScene.Isolate(hero, target);
        Player.instance.TeleportTo(new Vector3(-3000, 0));
        // The AttackAngle child is active only while the hero swings, so its activeSelf marks the
        // start and end of an attack.
        Transform attackAngle = hero.transform.Find("AttackAngle");

        Assert.True(RunUntil(() => attackAngle.gameObject.activeSelf, 150));
        // Once the swing starts, the hero must have closed from 60 units to under 31.
        Assert.True(Vector3.Distance(hero.GetPosition(), target.GetPosition()) < 31f);
        Assert.True(RunUntil(() => target.IsDead(), 300));
        Assert.True(RunUntil(() => !attackAngle.gameObject.activeSelf, 60));
    }

    [Fact]
    public void HeroDeath_CountsAndReports_ThenRespawnsFull_EachTimeLater() {
        StartBattle();
        Hero hero = EnemyHero();
        Vector3 spawn = new Vector3(0, 200);
        hero.SetSpawnPosition(spawn);
        TestScene.Isolate(hero);
        hero.Wait(999f);
        List<object> died = new List<object>();
        Event_Speaker.Add_Listener((trigger, obj) => { if (trigger == Event_Trigger.Hero_Died) died.Add(obj); }, "BattleTests");
        Unit attacker = Spawn(Unit.Type.FMinion, new Vector3(0, 300), false);

        // For example, with 100 health a 30-point hit leaves the bar at 0.7, and the heal of 10
        // below brings it to 0.8.
        hero.Damage(attacker, new Damage_Info(1, 30, 1, 1, 1, 1));
        Assert.Equal(1f - 30f / hero.heroInfo.health, HealthBar(hero), 3);
        hero.HealthHeal(10, false);
        Assert.Equal(1f - 20f / hero.heroInfo.health, HealthBar(hero), 3);

        hero.Damage(attacker, new Damage_Info(1, 1000, 1, 1, 1, 1));
        // Two frames let the death be processed before the event, the statistic, the zero scale
        // and the info list are checked.
        Run("wait 2");
        Assert.True(hero.IsDead());
        Assert.Equal(new object[] { hero }, died);
        Assert.Equal(1, PlayerPrefs.GetInt("Stats_KnightKilled"));
        Assert.Equal(Vector3.zero, hero.transform.localScale);
        Assert.Contains(hero.heroInfo.GetName(), Text("Canvas/Window_HeroInfoList/Text"));

        int firstRespawnFrames = FramesUntil(() => !hero.IsDead(), 1000);
        // The first respawn is expected about 600 frames after the death frames above.
        Assert.InRange(firstRespawnFrames, 590, 610);
        Assert.Equal(spawn, hero.GetPosition());
        Assert.Equal(1f, HealthBar(hero), 3);

        hero.Suicide();
        Run("wait 2");
        // The second death must take about 180 frames longer than the first, so the respawn delay
        // grows with each death.
        Assert.InRange(FramesUntil(() => !hero.IsDead(), 1000), firstRespawnFrames + 170, firstRespawnFrames + 190);
    }

    [Fact]
    public void HeroDeath_ConeAndAreaHitsOnADyingOrDeadHero_CountTheDeathOnce() {
        StartBattle();
        Hero hero = EnemyHero();
        Vector3 player = Player.instance.GetPosition();
        hero.TeleportTo(player + new Vector3(20, 0));
        TestScene.Isolate(hero);
        hero.Wait(999f);
        // Hits come from the player, who stands on the hero's 180-degree side; a 120-degree
        // invulnerable cone aimed at 0 faces away, so the hits land.
        hero.SetInvulnerableAngle(120, 0);
        List<object> died = new List<object>();
        Event_Speaker.Add_Listener((trigger, obj) => { if (trigger == Event_Trigger.Hero_Died) died.Add(obj); }, "BattleTests");
        // The hero is left with 1 health, so the first completed sequence below kills it.
        hero.Damage(Player.instance, hero.heroInfo.health - 1);

        // One cone hit worth two full sequences: the first kills, the second reaches a dying hero.
        Unit.PlayerAttacked(new Vector3(1, 0), 90f, 50f, 2 * hero.GetHealthButtonList().Count, Player.instance);
        Run("wait 2");
        // A whirlwind then hits the already dead hero; the death event and both counters must
        // still read one.
        Unit.PlayerComboAttack(hero.GetPosition(), Player.Combo.Whirlwind, new Vector3(1, 0), 360f, 50f);
        Run("wait 2");

        Assert.True(hero.IsDead());
        Assert.Equal(new object[] { hero }, died);
        Assert.Equal(1, PlayerPrefs.GetInt("Stats_KnightKilled"));
        Assert.Equal(1, PlayerPrefs.GetInt("Stats_PlayerKnightsKilled"));
    }

    [Fact]
    public void HeroTeamQueries_FindTheLivingAndTheDeadOfOneSide() {
        StartBattle();
        Hero enemy = EnemyHero();
        Hero friendly = FriendlyHero();
        TestScene.Isolate();
        enemy.TeleportTo(new Vector3(10, 0));
        friendly.TeleportTo(new Vector3(-10, 0));

        // The enemy is 10 units away, so it lies inside radius 20 but not 5, and inside a
        // 90-degree view facing +x but not one facing -x.
        Assert.Same(enemy, Hero.GetClosestTarget(Vector3.zero, 20f, true));
        Assert.Null(Hero.GetClosestTarget(Vector3.zero, 5f, true));
        Assert.Equal(new ITargetable[] { enemy }, Hero.GetHeroesInsideFovArea(Vector3.zero, new Vector3(1, 0), 90f, 20f, true));
        Assert.Empty(Hero.GetHeroesInsideFovArea(Vector3.zero, new Vector3(-1, 0), 90f, 20f, true));
        Assert.Same(friendly, Hero.GetInstanceWithUniqueId(friendly.GetUniqueId()));

        enemy.Suicide();
        Run("wait 1");
        // The plain area query still returns the dead enemy; only the _Alive variant and
        // GetClosestTarget skip it.
        Assert.Equal(new ITargetable[] { enemy }, Hero.GetHeroesInsideAoeArea(enemy.GetPosition(), 20f, true));
        Assert.Empty(Hero.GetHeroesInsideAoeArea_Alive(enemy.GetPosition(), 20f, true));
        Assert.Null(Hero.GetClosestTarget(Vector3.zero, 5000f, true));
        Assert.True(Hero.AreAllHeroesDead(true));
        Assert.False(Hero.AreAllHeroesDead(false));
    }

    [Fact]
    public void HeroPrompts_ShowTheSequenceOnEnemyHeroes_HighlightedWhenAimed_AndFollowTheInputDevice() {
        StartBattle();
        Hero hero = EnemyHero();
        hero.TeleportTo(Player.instance.GetPosition() + new Vector3(20, 0));
        TestScene.Isolate(hero);
        hero.Wait(999f);
        hero.SetInvulnerableAngle(120, 0);
        Run("wait 1");
        Transform prompts = hero.transform.Find("HealthButtons");
        List<Player.GamepadButton> sequence = hero.GetHealthButtonList();

        Assert.Equal(sequence.Count, prompts.childCount);
        Assert.Equal(0, FriendlyHero().transform.Find("HealthButtons").childCount);
        // Keyboard play shows J or K sprites with a square highlight on the current prompt.
        Assert.Equal(sequence[0] == Player.GamepadButton.X ? "J" : "K", prompts.GetChild(0).GetComponent<SpriteRenderer>().sprite.name);
        Assert.Equal("s_KeyboardSquare", prompts.GetChild(0).Find("Highlight").GetComponent<SpriteRenderer>().sprite.name);

        // A gamepad press switches the prompts to joystick sprites with a circle highlight. The
        // hit prompt fades to 0.3 alpha and loses its highlight.
        Run(sequence[0] == Player.GamepadButton.X ? "press Joystick1Button2" : "press Joystick1Button3", "wait 1");
        Assert.Equal(.3f, PromptAlphas(hero)[0], 3);
        Assert.Null(prompts.GetChild(0).Find("Highlight"));
        Assert.Equal(sequence[1] == Player.GamepadButton.X ? "Joystick1Button2" : "Joystick1Button3", prompts.GetChild(1).GetComponent<SpriteRenderer>().sprite.name);
        Assert.Equal("s_Circle", prompts.GetChild(1).Find("Highlight").GetComponent<SpriteRenderer>().sprite.name);
        Assert.True(prompts.GetChild(1).Find("Highlight").gameObject.activeSelf);
    }

    // ---------------------------------------------------------------- the player

    [Fact]
    public void ASpawnedEnemyShielder_ChasesAndBashesThePlayer_AndDiesToHisSword() {
        StartBattle();
        Unit shielder = Spawn(Unit.Type.Shielder, Player.instance.GetPosition() + new Vector3(80, 0), true);
        TestScene.Isolate(shielder);
        int health = Player.instance.GetHealth();

        Assert.True(RunUntil(() => Player.instance.GetHealth() < health, 150));
        // These two calls fix how units' health buttons are chosen; the K, J, J presses below rely
        // on the resulting sequence for the shielder.
        Unit.SetAllUnitsAnyHealthButton(false);
        Unit.SetAllUnitsMaximumHealthButtons(3);
        Run("press K", "press J", "press J");
        Assert.True(shielder.IsDead());
    }

    [Fact]
    public void PlayerSword_OnAUnit_TakesTheRightButton_RefusesTheWrongOne_AndKillsWithTheLast() {
        StartBattle();
        Unit enemy = Spawn(Unit.Type.Minion, Player.instance.GetPosition() + new Vector3(20, 0), false);
        TestScene.Isolate(enemy);
        Run("wait 1");
        List<Player.GamepadButton> buttons = enemy.GetHealthButtonList();
        int count = buttons.Count;

        // A wrong button consumes nothing and tints the first prompt, lowering its green below 1.
        Run(Press(Other(buttons[0])), "wait 1");
        Assert.Equal(count, buttons.Count);
        Assert.True(enemy.transform.Find("HealthButtons").GetChild(0).GetComponent<SpriteRenderer>().color.g < 1f);

        // buttons is the unit's own list, so each right press removes its head: with 3 buttons the
        // count reads 2, 1, 0.
        for (int i = 1; i <= count; i++) {
            Run(Press(buttons[0]));
            Assert.Equal(count - i, buttons.Count);
        }
        Assert.True(enemy.IsDead());
        // Two frames pass before the dead unit leaves enemyList and the on-screen counter reads
        // "1".
        Run("wait 2");
        Assert.DoesNotContain(enemy, Unit.enemyList);
        Assert.Equal("1", Text("Canvas/Window_Info/DeadEnemies"));
    }

    [Fact]
    public void PlayerSword_OnAnEnemyHero_IsBlockedInItsCone_FollowsTheSequence_AndACompletedOneRefills() {
        StartBattle();
        Hero hero = EnemyHero();
        hero.TeleportTo(Player.instance.GetPosition() + new Vector3(20, 0));
        TestScene.Isolate(hero);
        hero.Wait(999f);
        List<Player.GamepadButton> sequence = hero.GetHealthButtonList();

        hero.SetInvulnerableAngle(120, 180);
        Run(Press(sequence[0]));
        Assert.All(PromptAlphas(hero), alpha => Assert.Equal(1f, alpha, 3));
        // The blocked press leaves every prompt at full alpha, and the player ends 15 units from
        // the hero.
        Assert.Equal(15f, Vector3.Distance(Player.instance.GetPosition(), hero.GetPosition()), 2);

        hero.SetInvulnerableAngle(120, 0);
        Run(Press(sequence[0]), "wait 1");
        Assert.Equal(.3f, PromptAlphas(hero)[0], 3);
        // The loop goes over a copy, so changes the presses make to the hero's sequence cannot
        // disturb it.
        foreach (Player.GamepadButton button in sequence.Skip(1).ToList()) Run(Press(button));
        Run("wait 1");

        // One completed sequence removes healthAmountPerCombo: with 100 health and 25 per combo,
        // the bar drops to 0.75.
        Assert.Equal(1f - (float)hero.heroInfo.healthAmountPerCombo / hero.heroInfo.health, HealthBar(hero), 3);
        // A completed sequence is replaced by a new list with full prompts.
        Assert.NotSame(sequence, hero.GetHealthButtonList());
        Assert.All(PromptAlphas(hero), alpha => Assert.Equal(1f, alpha, 3));
    }

    [Fact]
    public void Counter_StunsTheAttackerAboutToStrike_RatherThanACloserIdleEnemy() {
        StartBattle();
        Vector3 position = Player.instance.GetPosition();
        // The idle minion is closer (8 units) than the attacker (14 units), so the counter must
        // pick by the threat, not by distance.
        Unit idle = Spawn(Unit.Type.Minion, position + new Vector3(8, 0), false);
        Unit attacker = Spawn(Unit.Type.Minion, position + new Vector3(0, 14), true);
        TestScene.Isolate(idle, attacker);

        Assert.True(RunUntil(() => GameHandler.counterList.Contains(attacker), 150));
        Run("press L");

        Assert.True(attacker.IsStunned());
        Assert.False(idle.IsStunned());
        Assert.DoesNotContain(attacker, GameHandler.counterList);
    }

    [Fact]
    public void Combo_Whirlwind_PaysABar_AndItsAnimationHitsTheUnitsAndHeroesAround() {
        // These levels are set before the battle loads, so the player starts it with two specials
        // bars.
        GameState.comboInfo.whirlwind = 1;
        GameState.playerInfo.upgradeLevelSpecialsBarsMax = 1;
        GameState.playerInfo.upgradeLevelStartingCombo = 2;
        StartBattle();
        Vector3 position = Player.instance.GetPosition();
        Unit minion = Spawn(Unit.Type.Minion, position + new Vector3(15, 0), false);
        Unit archer = Spawn(Unit.Type.Arrow, position + new Vector3(-10, 15), false);
        Unit farMinion = Spawn(Unit.Type.Minion, position + new Vector3(0, -60), false);
        Hero hero = EnemyHero();
        hero.TeleportTo(position + new Vector3(0, -20));
        TestScene.Isolate(minion, archer, farMinion, hero);
        hero.Wait(999f);
        Run("wait 1");
        Assert.Equal(2, Player.instance.GetSpecialsBars());

        Run("press U", "press J", "press J", "press J", "press J");
        Assert.Equal(1, Player.instance.GetSpecialsBars());
        // Completing the input pays the bar at once, but the hits land later, during the animation
        // frames.
        Assert.False(minion.IsDead());

        Run("wait 10");
        Assert.True(minion.IsDead());
        Assert.True(archer.IsDead());
        // The minion 60 units away is outside the whirlwind's reach and must survive.
        Assert.False(farMinion.IsDead());
        Assert.Equal(1f - (float)hero.heroInfo.healthAmountPerCombo / hero.heroInfo.health, HealthBar(hero), 3);
        Assert.Equal(3, PlayerPrefs.GetInt("Stats_ComboKills"));
    }

    [Fact]
    public void Combo_SuperSlash_ThePlayerCannotBeHurtUntilItsLastAnimationEnds_ThenMovesAgain() {
        GameState.comboInfo.superslash = 1;
        GameState.playerInfo.upgradeLevelSpecialsBarsMax = 3;
        GameState.playerInfo.upgradeLevelStartingCombo = 4;
        StartBattle();
        Vector3 position = Player.instance.GetPosition();
        Unit minion = Spawn(Unit.Type.Minion, position + new Vector3(100, 0), false);
        TestScene.Isolate(minion);
        int health = Player.instance.GetHealth();

        Run("press U", "press L", "press L", "press L", "press L", "wait 10");
        Assert.True(minion.IsDead());
        // This damage, sent during the animation, must be ignored.
        Player.instance.Damage(minion, new Damage_Info(10, 1, 1, 1, 1, 1));
        Run("hold D", "wait 20");
        Assert.Equal(health, Player.instance.GetHealth());
        // Holding D for 20 frames must not move the player while the combo still runs.
        Assert.InRange(Player.instance.GetPosition().x, position.x - 1f, position.x + 1f);

        Run("wait 30");
        // After 30 more frames the animation is over, so the player has moved right and the next
        // hit costs the full 10 health.
        Assert.True(Player.instance.GetPosition().x > position.x + 10f);
        Player.instance.Damage(minion, new Damage_Info(10, 1, 1, 1, 1, 1));
        Assert.Equal(health - 10, Player.instance.GetHealth());
    }

    [Fact]
    public void Player_TakesDamageFromEnemyUnits_AndDies() {
        StartBattle();
        TestScene.Isolate();
        Vector3 position = Player.instance.GetPosition();
        for (int i = 0; i < 4; i++) {
            // Four minions are placed around the player at 0, 90, 180 and 270 degrees, scaled by
            // 25, and all look for targets.
            Spawn(Unit.Type.Minion, position + MyUtils.GetVectorFromAngle(i * 90) * 25f, true);
        }
        int health = Player.instance.GetHealth();

        Assert.True(RunUntil(() => Player.instance.GetHealth() < health, 120));
        // The cap of 4000 frames leaves room for four minions to wear down the player's whole
        // health.
        Assert.True(RunUntil(() => Player.instance.IsDead(), 4000));
        Assert.False(Player.instance.CanBeTargeted());
        Assert.Equal(0, Player.instance.GetHealth());
    }

}
