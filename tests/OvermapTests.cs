/*
 * Tests that drive the campaign's story on the overmap by feeding key presses and frame waits to
 * the host, then read back the screen dump, the saved story state, the camera pin and the active
 * scene. Each test calls NewGame first, which seeds the random state, points game data at a temp
 * folder and deletes any old save. SetState, when used, comes next and swaps in a story state
 * through a save and load. OpenOvermap then starts the scene. AttackAt and KillAll run a battle
 * through to its end, and Message, Text, State and CameraPin supply the values the tests assert
 * on.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The campaign's story flow on the host's "Overmap" scene, driven by typed keys: the
/// tutorial chain, the Large map's events, the early village-only attacks, recruiting knights, and
/// autosave with continue.
/// </summary>
public class OvermapTests {

    private static void Run(params string[] lines) {
        foreach (string line in lines) Host.Run(line);
    }

    /// <summary>The story message on screen, or null when none is.</summary>
    private static string Message() {
        return Text("Canvas/Window_Message/Text");
    }

    private static string Text(string path) {
        // The dump has one line per object: its path, two spaces, then its fields. Matching the
        // path plus the two spaces stops a longer path with the same prefix from matching. A
        // missing object gives null, which the tests use to mean the window or prompt is not
        // shown.
        string line = EngineLoop.Screen().Split('\n').FirstOrDefault(l => l.StartsWith(path + "  "));
        if (line == null) return null;
        // Adding 6 skips the six characters of text=" so that start points at the first character
        // of the value.
        int start = line.IndexOf("text=\"") + 6;
        // The value runs to the next quote. Escaped \n sequences turn back into real newlines, so
        // multi-line texts such as "Castle\nEnemy\n40" and two joined messages compare equal.
        return line.Substring(start, line.IndexOf('"', start) - start).Replace("\\n", "\n");
    }

    private static string Say(Localization.Key key, params string[] args) {
        // With no arguments the plain lookup is used, so keys without placeholders are not passed
        // through the formatting overload.
        return args.Length == 0 ? Localization.GetString(key) : Localization.GetString(key, args);
    }

    private static string State() {
        // The save is split on its "#GAMESTATE#" separators, and field 5 is the story state the
        // tests compare with names such as "WaitingForVillage".
        return MyUtils.SplitString(GameState.Save(), "#GAMESTATE#")[5];
    }

    private static Vector3? CameraPin() {
        // The camera follow position is a delegate that is null when nothing pins the camera. The
        // nullable result lets tests assert null for no pin, or an exact point such as (740, 90).
        return OvermapHandler.GetCameraFollowPosition == null ? (Vector3?)null : OvermapHandler.GetCameraFollowPosition();
    }

    /// <summary>A new campaign in that mode with a fresh Large map, as the menus and the creator start it.</summary>
    private static void NewGame(GameState.GameMode gameMode) {
        EngineLoop.Reset();
        // Seed 1 keeps the map and its roamers the same on every run, so tests can assert exact
        // positions such as (875, 137).
        UnityEngine.Random.InitState(1);
        Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "overmap-tests"));
        // Game data goes to a temp folder, which is created first, so runs do not touch a real
        // install's data.
        System.Environment.SetEnvironmentVariable("GAME_DATA_DIR", Path.Combine(Path.GetTempPath(), "overmap-tests"));
        // The old save is removed so autosave checks start with no file. File.Delete does not
        // throw when the file is absent.
        File.Delete(Path.Combine(Application.persistentDataPath, "save.txt"));
        GameState.ResetInit();
        GameState.Init(gameMode);
        Overmap.SpawnInitialHeroes(Overmap.Map.Large);
        // Both tutorial flags start off, so a test only sees a tutorial active when its own
        // actions turn one on.
        GameState_Tutorial.active = false;
        GameState_TutorialVillage.active = false;
    }

    /// <summary>Puts the story at a later state, as a loaded save of that campaign does.</summary>
    private static void SetState(string state) {
        // The current save is reused and only field 5 is replaced. Everything else about the new
        // campaign stays as NewGame made it, and reloading it puts the story at the given state.
        string[] save = MyUtils.SplitString(GameState.Save(), "#GAMESTATE#");
        save[5] = state;
        GameState.ResetInit();
        GameState.Load(string.Join("#GAMESTATE#", save));
        SaveLoad.LinkReferences = null;
    }

    private static void OpenOvermap() {
        // The extra frame lets the overmap finish starting, which includes showing story messages
        // and autosaving, before the test asserts anything.
        Host.Start("Overmap", 1);
        Run("wait 1");
    }

    private static void TakeCastle(int region) {
        // Reports a won battle straight to the castle, so the player owns it without fighting.
        Overmap.regionList[region].castle.OvermapBattleOver(true);
    }

    /// <summary>Holds the arrow keys until the cursor (5 a frame) is on the spot, then selects and attacks it.</summary>
    private static void AttackAt(Vector2 spot) {
        // The move is measured from where the cursor is now, so each call works from any start
        // point.
        Vector2 move = spot - (Vector2)OvermapControls.cursorPosition;
        string x = move.x < 0 ? "LeftArrow" : "RightArrow", y = move.y < 0 ? "DownArrow" : "UpArrow";
        // Frames held are the distance over 5, rounded. A move of -90 in x holds LeftArrow for 18
        // frames, the same hold the tests use elsewhere to reach the first village.
        Run("hold " + x, "wait " + Mathf.RoundToInt(Mathf.Abs(move.x) / 5), "release " + x);
        Run("hold " + y, "wait " + Mathf.RoundToInt(Mathf.Abs(move.y) / 5), "release " + y);
        // The first Return opens the node's info window and the second attacks. The ten-frame wait
        // lets the battle scene load.
        Run("press Return", "press Return", "wait 10");
        Assert.Equal("GameScene", Loader.GetActiveScene());
    }

    /// <summary>The player's hits kill every unit of that side; the battle then ends by itself.</summary>
    private static void KillAll(bool enemies) {
        // A copy of the list is walked, so the loop still works if the list changes as units die.
        // Each unit is hit until it is dead.
        foreach (Unit unit in (enemies ? Unit.enemyList : Unit.friendlyList).ToArray()) {
            while (!unit.IsDead()) unit.Damage(Player.GamepadButton.All, Player.instance);
        }
        // One hundred frames give the battle time to end and return to the overmap, which the
        // tests then assert.
        Run("wait 100");
    }

    [Fact]
    public void TutorialChain_FromNewCampaignThroughTheTutorialAndVillageBattles() {
        NewGame(GameState.GameMode.Campaign);
        // Cleared so the assertions below can only see experience data recorded by this battle.
        MapResults.experienceAnim = null;
        Host.Start("MainMenu", 1);
        Run("wait 2", "press Return", "wait 1");
        // Seven presses down from the first menu selection reach the entry that, as the asserts
        // show, starts the tutorial battle.
        for (int i = 0; i < 7; i++) Run("press DownArrow");
        Run("press Return", "wait 10");
        Assert.Equal("GameScene", Loader.GetActiveScene());
        Assert.True(GameState_Tutorial.active);

        // Winning the tutorial battle records its experience, completes the tutorial and returns.
        KillAll(true);
        Assert.Equal("Overmap", Loader.GetActiveScene());
        // Experience starts counting at level 0 and ends at the player's new level, which has to
        // be above 0.
        Assert.Equal(0, MapResults.experienceAnim.startLevel);
        Assert.Equal(GameState.playerInfo.level, MapResults.experienceAnim.lastLevel);
        Assert.True(GameState.playerInfo.level > 0);
        Assert.False(GameState_Tutorial.active);
        Assert.Null(Overmap.temporaryNode);
        Assert.Equal(1, GameState.comboInfo.healing);
        Assert.Equal(50, GameState.playerInfo.GetArmy().soldierAmount);
        // Exact roamer spots are repeatable because of the random seed set in NewGame.
        Assert.Equal(new Vector2(875, 137), Overmap.regionList[0].castle.roamerList[1].position);
        Assert.Equal(new Vector2(815, 180), Overmap.regionList[0].castle.roamerList[3].roamPosition);

        // The overmap controls stay off while the chain of messages runs. Each Return moves to the
        // next message, and only the third message pins the camera.
        Assert.Equal(Say(Localization.Key.WeManagedToGetOut), Message());
        Assert.False(OvermapControls.isEnabled);
        Run("press Return");
        Assert.Equal(Say(Localization.Key.NowWeNeedToFight), Message());
        Assert.Null(CameraPin());
        Run("press Return");
        Assert.Equal(Say(Localization.Key.WeWillNeedResources), Message());
        Assert.Equal(new Vector3(740, 90), CameraPin());
        Assert.Equal("TutorialComplete", State());
        Run("press Return");
        Assert.Null(Message());
        Assert.Null(CameraPin());
        Assert.True(OvermapControls.isEnabled);
        Assert.Equal("WaitingForVillage", State());
        // No autosave while the chain ran.
        Assert.False(File.Exists(Path.Combine(Application.persistentDataPath, "save.txt")));

        // The village's battle is the village tutorial.
        OvermapNode village = Overmap.regionList[0].nodeList[0];
        AttackAt(village.position);
        Assert.Same(village, GameHandler.overmapNode);
        Assert.True(GameState_TutorialVillage.active);
        // Attacking the first village turns on the village tutorial and moves the story to this
        // state.
        Assert.Equal("TeachGrabReinforcements", State());
        KillAll(true);
        Assert.False(GameState_TutorialVillage.active);
        Assert.False(village.IsEnemy());

        Assert.Equal(Say(Localization.Key.WeTookSomeLosses), Message());
        // After the village win, the camera pins on a new spot and stays pinned until the message
        // is dismissed.
        Assert.Equal(new Vector3(770, 28), CameraPin());
        Assert.Equal("WaitingToCaptureFirstCastle", State());
        Run("press Return");
        Assert.Null(CameraPin());
        Assert.True(OvermapControls.isEnabled);
    }

    [Fact]
    public void Battle_LostWhenTheLastFriendlyUnitDies_TheNodeStaysTheEnemys() {
        NewGame(GameState.GameMode.Campaign);
        GameState.playerInfo.GetArmy().soldierAmount = 30;
        SetState("Waiting");
        OpenOvermap();
        // From a 30-soldier army, 20 soldiers fight first and 10 arrive later.
        AttackAt(Overmap.regionList[0].castle.position);
        // Not while the last 10 soldiers are still to come (after ten seconds).
        KillAll(false);
        Assert.Equal("GameScene", Loader.GetActiveScene());
        // The waits since the attack, 10 + 100 + 200 = 310 frames, are past the arrival frame of
        // about 291 seen in the castle test. So the last 10 soldiers are on the field.
        Run("wait 200");
        Assert.Equal(10, Unit.friendlyList.Count);
        KillAll(false);
        Assert.Equal("Overmap", Loader.GetActiveScene());
        // The lost battle leaves the castle with the enemy.
        Assert.True(Overmap.regionList[0].castle.IsEnemy());
    }

    [Fact]
    public void TutorialChain_BattlePrompts_CapturePointsAndReinforcements() {
        NewGame(GameState.GameMode.Campaign);
        // The 50 soldiers the tutorial gives: 20 fight at first, then 20 and 10 arrive.
        GameState.playerInfo.GetArmy().soldierAmount = 50;
        SetState("WaitingForVillage");
        OpenOvermap();
        AttackAt(Overmap.regionList[0].nodeList[0].position);
        Assert.True(GameState_TutorialVillage.active);
        // Only 20 of the 50 soldiers are on the field at the start.
        Assert.Equal(20, Unit.friendlyList.Count);
        string takeOver = "Canvas/Window_Tutorial/VillageNode_TakeOverNextCapturePoint";
        string reinforcements = "Canvas/Window_Tutorial/IncomingReinforcements";

        // Two enemy points left: no prompt; one left: the prompt, for 10 seconds.
        Event_Speaker.Broadcast(Event_Trigger.CapturePointTaken);
        Assert.Null(Text(takeOver));
        // One enemy point is flipped directly, so that one enemy point is left for the second
        // broadcast.
        CapturePoint.instanceList.First(capturePoint => capturePoint.IsEnemy()).isEnemy = false;
        Event_Speaker.Broadcast(Event_Trigger.CapturePointTaken);
        Assert.NotNull(Text(takeOver));
        // Reinforcements arrive, but they are not taught in the village tutorial.
        Run("wait 301");
        Assert.Null(Text(takeOver));
        // With 20 soldiers at the start and 20 more arrived, 10 of the 50 are still to come.
        Assert.Equal(10, GameHandler.playerReinforcementsLeft);
        Assert.Null(Text(reinforcements));
    }

    [Fact]
    public void TutorialChain_CastleAndKnightSteps() {
        NewGame(GameState.GameMode.Campaign);
        GameState.playerInfo.GetArmy().soldierAmount = 50;
        SetState("WaitingToCaptureFirstCastle");
        OpenOvermap();
        Assert.Null(Message());

        // The first soldiers to arrive in the castle's battle bring the reinforcements prompt, for
        // 7 seconds and once.
        string reinforcements = "Canvas/Window_Tutorial/IncomingReinforcements";
        AttackAt(Overmap.regionList[0].castle.position);
        // The wait after AttackAt's 10 frames puts the test just before the first arrival. 30 are
        // still waiting, and the prompt appears on the very next frame.
        Run("wait 290");
        Assert.Equal(30, GameHandler.playerReinforcementsLeft);
        Assert.Null(Text(reinforcements));
        Run("wait 1");
        Assert.Equal(10, GameHandler.playerReinforcementsLeft);
        Assert.NotNull(Text(reinforcements));
        Run("wait 211");
        Assert.Null(Text(reinforcements));
        // A second wave leaves 0 waiting, but the prompt does not appear again.
        Run("wait 90");
        Assert.Equal(0, GameHandler.playerReinforcementsLeft);
        Assert.Null(Text(reinforcements));
        KillAll(true);
        Assert.Equal(Say(Localization.Key.ThisRegionIsNowOurs), Message());
        Assert.Equal("WaitingForFirstRecruitedKnight", State());
        Assert.False(OvermapControls.isEnabled);
        // The roamers the castle sent out stay the enemy's.
        Assert.True(Overmap.regionList[0].castle.roamerList[0].IsEnemy());
        Run("press Return");
        Assert.Equal(Say(Localization.Key.ThereAreSomeKnightsToJoin), Message());
        Run("press Return");
        Assert.Equal(Say(Localization.Key.OpenTheCastleInfo), Message());
        Assert.True(OvermapControls.isEnabled);
        Run("press Return");
        // The cursor starts on region 0's castle, so Return opens that castle's info.
        Assert.Same(Overmap.regionList[0].castle, Window_NodeInfo.GetOvermapNode());
        Assert.Equal(Say(Localization.Key.SwitchToRecruitKnightsTab, "E"), Message());
        Run("press E");
        Assert.True(Window_RecruitHero.IsVisible_Static());
        Assert.Equal(Say(Localization.Key.HereYouCanSeeTheKnights) + "\n" + Say(Localization.Key.RecruitOneWhenYouCan), Message());
        // After 121 frames the recruit hint is gone from the screen.
        Run("wait 121");
        Assert.Null(Message());

        // Recruiting the first knight moves the story on.
        Run("press Return");
        Assert.Equal(1, Overmap.GetFriendlyHeroAmount());
        Assert.Equal("SelectKnightToOrder", State());
        Assert.Equal(Say(Localization.Key.WereGoingToNeedAllTheHelp), Message());
        Assert.False(OvermapControls.isEnabled);
        Run("press Return");
        Assert.Equal(Say(Localization.Key.WeCanTellTheKnight), Message());
        Run("press Return");
        Assert.Equal(Say(Localization.Key.OpenTheInfoWindow, "Tab"), Message());
        Assert.True(OvermapControls.isEnabled);
        // Escape closes the castle window and Tab opens the player window, where E switches to the
        // knights tab.
        Run("press Escape", "press Tab");
        Assert.True(Window_PlayerUpgrades_2.IsVisible_Static());
        Assert.Equal(Say(Localization.Key.SwitchToTheKnightsTab, "E"), Message());
        Run("press E");
        Assert.True(Window_HeroOrders.IsVisible_Static());
        Assert.Equal(Say(Localization.Key.HereWeSeeTheListOfKnights), Message());

        // Picking the knight ends the tutorial; the cursor then sends him. The last message goes
        // after 15 real seconds.
        Run("press Return");
        Assert.Equal("Waiting", State());
        Assert.Equal(Say(Localization.Key.NowYouCanMoveTheCursor), Message());
        // Ten frames at 5 units move the cursor 50 units right, and Return sends the knight to
        // that spot.
        Run("hold RightArrow", "wait 10", "release RightArrow", "press Return");
        Overmap_Hero knight = Overmap.heroList.Single(hero => !hero.IsEnemy());
        Assert.True(Vector2.Distance(new Vector2(880, 140), knight.targetPosition) < 0.01f);
        Assert.False(Window_NodeInfo.IsVisible_Static());
        Run("wait 60");
        Assert.True(Vector2.Distance(knight.targetPosition, knight.position) < 0.01f);
        // With time scale 0, frames still run but scaled time stands still. The message still
        // leaving after 451 frames shows it runs on unscaled time.
        Time.timeScale = 0f;
        Run("wait 451");
        Assert.Null(Message());
        // The static time scale is put back so that later tests run at normal speed.
        Time.timeScale = 1f;
    }

    [Fact]
    public void LargeMap_MainCastleTaken_RegionsRevertAndEnemyHeroesSpawn() {
        NewGame(GameState.GameMode.NewGamePlus);
        // Region 25's castle and first node are given to the player before the overmap opens.
        TakeCastle(25);
        Overmap.regionList[25].nodeList[0].OvermapBattleOver(true);
        // The hero count before the battle, so that the new enemy heroes can be counted after it.
        int heroAmount = Overmap.heroList.Count;
        OpenOvermap();
        Assert.Null(Message());

        // Winning region 18's castle sends region 25 back to the enemy with 300 soldiers in the
        // castle and 200 in the node. It also adds four enemy heroes of 500 soldiers each, the
        // first with region 32 as home.
        AttackAt(Overmap.regionList[18].castle.position);
        KillAll(true);
        Assert.True(Overmap.regionList[25].IsEnemy());
        Assert.True(Overmap.regionList[25].nodeList[0].IsEnemy());
        Assert.Equal(300, Overmap.regionList[25].castle.GetArmy().soldierAmount);
        Assert.Equal(200, Overmap.regionList[25].nodeList[0].GetArmy().soldierAmount);
        // Region 32 stayed the enemy's and keeps its garrison.
        Assert.Equal(8 * 40, Overmap.regionList[32].castle.GetArmy().soldierAmount);
        Assert.False(Overmap.regionList[18].IsEnemy());
        Assert.Equal(heroAmount + 4, Overmap.heroList.Count);
        Assert.All(Overmap.heroList.Skip(heroAmount), hero => Assert.True(hero.IsEnemy() && hero.GetArmy().soldierAmount == 500));
        Assert.Same(Overmap.regionList[32], Overmap.heroList[heroAmount].homeRegion);

        Assert.Equal(Say(Localization.Key.TheThroneIsOurs), Message());
        Assert.False(OvermapControls.isEnabled);
        Run("press Return");
        Assert.Equal(Say(Localization.Key.NowLetsTakeOverTheRemaining), Message());
        Run("press Return");
        Assert.Null(Message());
        Assert.True(OvermapControls.isEnabled);

        // Once only.
        TakeCastle(25);
        OpenOvermap();
        Assert.Null(Message());
        Assert.False(Overmap.regionList[25].IsEnemy());
        Assert.Equal(heroAmount + 4, Overmap.heroList.Count);
    }

    [Fact]
    public void LargeMap_BuildingsUnlockedAtLevel19() {
        NewGame(GameState.GameMode.Campaign);
        SetState("Waiting");
        // Level 18 shows no message, but level 19 does. Reopening the overmap after that shows
        // nothing again.
        GameState.playerInfo.level = 18;
        OpenOvermap();
        Assert.Null(Message());

        GameState.playerInfo.level = 19;
        OpenOvermap();
        Assert.Equal(Say(Localization.Key.YouCanNowConstructBuildings), Message());
        Assert.False(OvermapControls.isEnabled);
        Run("press Return");
        Assert.True(OvermapControls.isEnabled);
        Assert.Equal(Say(Localization.Key.Press_Key, "Q"), Message());
        // The Q hint stays for 600 frames and is gone after the next one.
        Run("wait 601");
        Assert.Null(Message());

        OpenOvermap();
        Assert.Null(Message());
    }

    [Fact]
    public void LargeMap_NinjaInfiltration_NeedsABattleAndAHeldMidRegion() {
        NewGame(GameState.GameMode.NewGamePlus);
        // The player level is set to 39 before any battle.
        GameState.playerInfo.level = 39;
        int heroAmount = Overmap.heroList.Count;
        int roamerAmount = Overmap.roamerList.Count;
        OpenOvermap();
        // A battle won, but every mid region is still the enemy's.
        AttackAt(Overmap.regionList[0].castle.position);
        KillAll(true);
        Assert.Null(Message());

        // Winning region 21's castle brings the infiltration. It adds five enemy heroes of 300
        // soldiers each and 15 roamers from castle 25.
        AttackAt(Overmap.regionList[21].castle.position);
        KillAll(true);
        Assert.Equal(Say(Localization.Key.TheEnemiesHaveInfiltrated), Message());
        Assert.Equal(new Vector3(740, 300), CameraPin());
        Assert.Equal(heroAmount + 5, Overmap.heroList.Count);
        Assert.All(Overmap.heroList.Skip(heroAmount), hero => Assert.True(hero.IsEnemy() && hero.GetArmy().soldierAmount == 300));
        // Fifteen roamers from castle 25 (held by the enemy), five in each of regions 3, 2 and 1.
        Assert.Equal(roamerAmount + 15, Overmap.roamerList.Count);
        Assert.Equal(15, Overmap.regionList[25].castle.roamerList.Count);
        Assert.Equal(5, Overmap.roamerList.Count(roamer => roamer.roamerAreas == Overmap.regionList[2].roamerAreas));
        Assert.Equal(new Vector2(835, 358), Overmap.regionList[25].castle.roamerList[5].position);
        Run("press Return");
        Assert.Equal(Say(Localization.Key.WeMustDefendOurLands), Message());
        Run("press Return");
        Assert.Null(CameraPin());
        Assert.True(OvermapControls.isEnabled);

        // Reopening neither repeats the event nor adds roamers.
        OpenOvermap();
        Assert.Null(Message());
        Assert.Equal(roamerAmount + 15, Overmap.roamerList.Count);
    }

    [Fact]
    public void EarlyCampaign_OnlyTheVillageCanBeAttacked() {
        NewGame(GameState.GameMode.Campaign);
        OpenOvermap();
        Assert.True(GameState.ShouldForceAttackVillage());

        // Select on the castle under the cursor, then select again to attack it.
        Run("press Return");
        // The cursor starts on region 0's castle, so the first Return shows its info.
        Assert.Equal("Castle\nEnemy\n40", Text("Canvas/Window_NodeInfo/Text"));
        // Attacking the castle is refused while the village must come first. The scene stays on
        // the overmap and a message pins the camera.
        Run("press Return");
        Assert.Equal(Say(Localization.Key.WeShouldReallyBegin), Message());
        Assert.Equal(new Vector3(740, 90), CameraPin());
        Assert.False(OvermapControls.isEnabled);
        Assert.Equal("Overmap", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Run("press Return");
        Assert.Null(CameraPin());
        Assert.True(OvermapControls.isEnabled);

        // The village lies down and left of the castle.
        Run("hold LeftArrow", "wait 18", "release LeftArrow", "hold DownArrow", "wait 10", "release DownArrow");
        Run("press Return");
        Assert.Equal("Village\nEnemy\n40", Text("Canvas/Window_NodeInfo/Text"));
        Run("press Return");
        OvermapNode village = Overmap.regionList[0].nodeList[0];
        Assert.Same(village, GameHandler.overmapNode);
        Assert.Same(village.GetArmy(), GameHandler.mapArmiesFighting.enemyArmy.armyList[0]);
        // The load is checked through the level name that is set, not the active scene.
        Assert.Equal("GameScene", Loader.loadLevel);

        NewGame(GameState.GameMode.NewGamePlus);
        // NewGamePlus does not force the village attack.
        Assert.False(GameState.ShouldForceAttackVillage());
    }

    [Fact]
    public void RecruitSoldiers_AtAHeldVillage_UpToTheMaxArmy_WhichTheUpgradeRaises() {
        NewGame(GameState.GameMode.Campaign);
        SetState("Waiting");
        OvermapNode village = Overmap.regionList[0].nodeList[0];
        village.OvermapBattleOver(true);
        GameState.playerInfo.GetArmy().soldierAmount = 30;
        OpenOvermap();
        Run("hold LeftArrow", "wait 18", "release LeftArrow", "hold DownArrow", "wait 10", "release DownArrow");
        // The first Return opens the held village's info and the second recruits from it.
        Run("press Return", "press Return");
        // 20 soldiers moved, so the army of 30 reached 50, its maximum, and 20 stayed in the
        // village.
        Assert.Equal("Village\nOurs\n20", Text("Canvas/Window_NodeInfo/Text"));
        Assert.Equal(GameState.overmapUpgrades.GetMaxArmy(), GameState.playerInfo.GetArmySoldierAmount());

        GameState.overmapUpgrades.UpgradeMaxArmy();
        // After the upgrade raises the maximum, the village's last 20 soldiers join, so the army
        // goes from 50 to 70.
        Run("press Return");
        Assert.Equal("Village\nOurs\n0", Text("Canvas/Window_NodeInfo/Text"));
        Assert.Equal(70, GameState.playerInfo.GetArmySoldierAmount());
    }

    [Fact]
    public void Start_TheOvermapOnItsOwn_OpensOnANewCampaign() {
        NewGame(GameState.GameMode.Campaign);
        GameState.ResetInit();
        // With the player and the map cleared, the overmap's start has to build a new campaign
        // itself.
        GameState.playerInfo = null;
        Overmap.regionList = null;
        OpenOvermap();
        Assert.Equal(0, GameState.playerInfo.level);
        Assert.True(Overmap.regionList[0].IsEnemy());
        // The overmap's start ran to its end: it autosaves the new campaign.
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "save.txt")));
    }

    [Fact]
    public void RecruitKnights_OnlyWhileThePlayerHasSpace() {
        NewGame(GameState.GameMode.Campaign);
        SetState("Waiting");
        TakeCastle(0);
        OpenOvermap();
        // Return opens the castle's info on the held castle and E switches to its recruit tab.
        Run("press Return", "press E");
        Assert.Equal("0/2", Text("Canvas/Window_RecruitHero/Text"));
        // Three presses recruit only two knights, because the third finds no space left.
        Run("press Return", "press Return", "press Return");
        Assert.Equal("2/2", Text("Canvas/Window_RecruitHero/Text"));
        Assert.Equal(2, Overmap.GetFriendlyHeroAmount());
        Assert.False(GameState.PlayerHasSpaceToRecruitFriendlyKnight());
        Assert.All(Overmap.heroList.Where(hero => !hero.IsEnemy()), hero => Assert.Same(Overmap.regionList[0], hero.homeRegion));
    }

    [Fact]
    public void Autosave_OnTheOvermap_ThenContinueBringsTheSameCampaignBack() {
        NewGame(GameState.GameMode.Campaign);
        SetState("Waiting");
        TakeCastle(0);
        GameState.AddGold(120);
        Overmap_Hero knight = new Overmap_Hero(new Vector2(830, 140), false, 20, Overmap.regionList[0], 1);
        Overmap.heroList.Add(knight);
        GameState.playerInfo.overmapHero = knight;
        OpenOvermap();
        string[] saved = File.ReadAllLines(Path.Combine(Application.persistentDataPath, "save.txt"));

        // Another campaign is started, then the saved one continued from the main menu; OK in the
        // edit creator goes on to the overmap.
        GameState.ResetInit();
        GameState.Init(GameState.GameMode.Campaign);
        Overmap.SpawnInitialHeroes(Overmap.Map.Large);
        Assert.True(Overmap.regionList[0].IsEnemy());
        Host.Start("MainMenu", 1);
        // Two presses down and Return on the main menu reach the entry that loads the autosave,
        // which the next two asserts confirm.
        Run("wait 2", "press DownArrow", "press DownArrow", "press Return", "wait 1");
        Assert.Equal(saved[1], GameState.Save());
        Assert.Equal(saved[2], Overmap.Save());
        Run("press UpArrow", "press Return", "wait 10");
        Assert.Equal("Overmap", Loader.GetActiveScene());
        Assert.False(Overmap.regionList[0].IsEnemy());
        // Assert.Same shows the loaded player's hero is the same object as the third hero in the
        // loaded list, not a separate copy.
        Assert.Same(Overmap.heroList[2], GameState.playerInfo.overmapHero);
        Assert.Equal(knight.heroInfo.name, GameState.playerInfo.overmapHero.heroInfo.name);
        Assert.Equal(120, GameState.GetGold());
    }

}
