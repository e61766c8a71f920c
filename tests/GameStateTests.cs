/*
 * Drives GameState's static campaign data through the calls the menus and overmap make, and
 * asserts the numbers that come back. Each fact starts from a cleared world, builds a game with
 * Init for one mode, then checks gold, upgrades, levels, combos, squads or skeletons. Save and
 * load facts go through the save file on disk, so they also cover Overmap hero linking and the
 * fix-ups for an older version line. Skeleton facts check part stepping, every save form, and
 * sprite sheet building, including the low-memory fallback when a build fails.
 */
using System.Collections.Generic;
using System.IO;
using Steamworks;
using UnityEngine;
using Xunit;

/// <summary>
/// GameState's campaign data: new games, saves, gold, upgrades, progression, combos, squads,
/// skeletons and their sprite sheets, called as the menus and the overmap call them.
/// </summary>
public class GameStateTests {

    /// <summary>
    /// The file SaveLoad.AutoSave writes and SaveLoad.Load reads; the facts delete it, read it and
    /// rewrite it directly.
    /// </summary>
    private static string SavePath => Path.Combine(Application.persistentDataPath, "save.txt");

    /// <summary>
    /// xUnit runs this before every fact, and GameState, Overmap.heroList, PlayerPrefs,
    /// achievements and the save file are all shared static state, so each one is cleared here or
    /// one fact's game leaks into the next. Seeding Random with 1 makes random picks such as the
    /// starting helmet repeat from run to run.
    /// </summary>
    public GameStateTests() {
        EngineLoop.Reset();
        UnityEngine.Random.InitState(1);
        PlayerPrefs.DeleteAll();
        File.Delete(SavePath);
        SteamUserStats.achieved.Clear();
        Options.LowMemoryMode = false;
        Overmap.heroList = new List<Overmap_Hero>();
        SaveLoad.LinkReferences = null;
        GameState.ResetInit();
    }

    [Fact]
    public void NewGame_EachModeStartsItsOwnWay() {
        GameState.Init(GameState.GameMode.Campaign);
        Assert.True(GameState.IsGameMode_Campaign());
        Assert.False(GameState.IsGameMode_Multiplayer());
        Assert.Equal(0, GameState.GetGold());
        Assert.Equal(new[] { Player.Combo.Spike }, GameState.comboInfo.GetKnownCombos());
        Assert.Equal(Player.GamepadButton.X, Assert.Single(GameState.playerSquadList).gamepadButton);
        Assert.Equal(1, GameState.playerInfo.GetArmySoldierAmount());
        // The player's starting helmet is drawn from 8 to 15, the same pool that NextHelmet and
        // PrevHelmet wrap within in the skeleton fact.
        Assert.InRange(((GameState.Skeleton)GameState.playerInfo.skeleton).helmetIndex, 8, 15);
        Assert.Equal(9, GameState.GetMaxSkinColorCount());
        Assert.Equal(7, GameState.GetMaxHairColorCount());

        // ResetInit must come before each further Init, because Init on a running game leaves it
        // as it is, as the next fact shows.
        GameState.ResetInit();
        GameState.Init(GameState.GameMode.NewGamePlus);
        Assert.True(GameState.IsGameMode_NewGamePlus());
        // New Game Plus starts at level 150, which the max-level fact treats as the cap.
        Assert.Equal("150", GameState.playerInfo.GetLevelString());
        Assert.Equal(4, GameState.playerSquadList.Count);
        Assert.Equal(11, GameState.comboInfo.GetKnownCombos().Length);
        Assert.Equal(200, GameState.overmapUpgrades.GetMaxArmy());
        Assert.Equal(50, GameState.playerInfo.GetArmySoldierAmount());
        Assert.Contains("startNewGamePlus", SteamUserStats.achieved);

        // Both multiplayer modes get the same free loadout: 999 points of each kind, four specials
        // bars, every combo open and no soldiers.
        foreach (GameState.GameMode mode in new[] { GameState.GameMode.Multiplayer_Lobby, GameState.GameMode.Multiplayer_Defense }) {
            GameState.ResetInit();
            GameState.Init(mode);
            Assert.True(GameState.IsGameMode_Multiplayer());
            Assert.Equal(999, GameState.playerInfo.upgradePoints);
            Assert.Equal(999, GameState.comboInfo.comboPoints);
            Assert.Equal(4, GameState.playerInfo.GetSpecialsBarsMax());
            Assert.True(GameState.comboInfo.IsComboUnlocked(Player.Combo.Healing));
            Assert.Equal(0, GameState.playerInfo.GetArmySoldierAmount());
        }
        Assert.True(GameState.IsGameMode_Multiplayer_Defense());
    }

    [Fact]
    public void Init_WithoutResetInit_KeepsTheRunningGame() {
        GameState.Init(GameState.GameMode.Campaign);
        GameState.AddGold(10);
        // Without ResetInit this second Init is ignored, so the mode stays Campaign and the 10
        // gold survives.
        GameState.Init(GameState.GameMode.NewGamePlus);

        Assert.True(GameState.IsGameMode_Campaign());
        Assert.Equal(10, GameState.GetGold());
    }

    [Fact]
    public void Load_OfASaveWithoutTheLaterFields_UsesTheirDefaults() {
        GameState.Init(GameState.GameMode.Campaign);
        string[] fields = MyUtils.SplitString(GameState.Save(), "#GAMESTATE#");
        // Keeps only the first six fields, so the save looks as if it were written before the
        // later fields existed.
        string shortSave = string.Join("#GAMESTATE#", fields, 0, 6);
        GameState.ResetInit();
        // Mode and timer are set away from the saved values first, so the asserts prove Load
        // overwrote them: the mode comes from the save and the missing timer falls back to 0.
        GameState.SetGameMode(GameState.GameMode.Multiplayer_Lobby);
        GameState.overmapTimer = 5f;

        GameState.Load(shortSave);

        Assert.True(GameState.IsGameMode_Campaign());
        Assert.Equal(0f, GameState.overmapTimer);
    }

    [Fact]
    public void Gold_IsAddedAndSpentWithStatsAndABroadcast() {
        GameState.Init(GameState.GameMode.Campaign);
        int changes = 0;
        // A listener added again under its id replaces itself, as a scene that loads again does.
        for (int i = 0; i < 2; i++) Event_Speaker.Add_Listener((trigger, obj) => { if (trigger == Event_Trigger.GameState_GoldChanged) changes++; }, "GameStateTests");

        GameState.AddGold(100);
        GameState.RemoveGold(30);

        // 100 added minus 30 spent leaves 70, and CanAfford holds exactly up to that amount: 70
        // passes, 71 fails.
        Assert.Equal(70, GameState.GetGold());
        Assert.True(GameState.CanAfford(70));
        Assert.False(GameState.CanAfford(71));
        // One broadcast per gold change gives two, not four, because the second registration
        // replaced the first.
        Assert.Equal(2, changes);
        Assert.Equal(100, PlayerPrefs.GetInt("Stats_GoldGained"));
        Assert.Equal(30, PlayerPrefs.GetInt("Stats_GoldSpent"));
        // The peak is 100, taken after the add and before the spend.
        Assert.Equal(100, PlayerPrefs.GetInt("Stats_MostGoldAtOnce"));
    }

    [Fact]
    public void OvermapUpgrades_ArePaidFromUpgradePointsAndSquadsAddASquad() {
        GameState.Init(GameState.GameMode.Campaign);
        GameState.OvermapUpgrades upgrades = GameState.overmapUpgrades;
        GameState.playerInfo.upgradePoints = 3;

        // Three points cover one max-army upgrade and one squad upgrade, leaving 1, while the next
        // max-army upgrade costs 2, so it fails.
        Assert.True(upgrades.TryUpgradeMaxArmy());
        Assert.True(upgrades.TryUpgradeSquads());
        Assert.Equal(2, upgrades.GetUpgradeCostMaxArmy());
        Assert.False(upgrades.TryUpgradeMaxArmy());

        Assert.Equal(80, upgrades.GetMaxArmy());
        Assert.Equal(1, GameState.playerInfo.upgradePoints);
        Assert.Equal(Player.GamepadButton.Y, GameState.playerSquadList[1].gamepadButton);
        // 80 places minus the one soldier a campaign starts with leaves 79 to recruit.
        Assert.Equal(79, GameState.playerInfo.GetAmountOfSoldiersPlayerCanRecruit());
        Assert.True(GameState.PlayerHasSpaceToRecruitFriendlyKnight());
    }

    [Fact]
    public void AddExperience_ToLevel20_GivesEveryRewardOnTheWay() {
        GameState.Init(GameState.GameMode.Campaign);

        // 1210 experience from a new game lands exactly on level 20, so the bar is empty, and
        // every reward from levels 1 to 20 is paid in this single call.
        GameState.playerInfo.AddExperience(1210, false);

        Assert.Equal("20", GameState.playerInfo.GetLevelString());
        Assert.Equal(0f, GameState.playerInfo.GetExperienceBarSize());
        Assert.Equal(9, GameState.comboInfo.comboPoints);
        Assert.Equal(12, GameState.playerInfo.upgradePoints);
        Assert.Equal(4, GameState.playerInfo.GetSpecialsBarsMax());
        Assert.Equal(3, GameState.playerSquadList.Count);
        // The results screen reads this animation record; it runs from level 0 to 19 and repeats
        // the totals of points paid.
        MapResults.ExperienceAnim anim = MapResults.experienceAnim;
        Assert.Equal(0, anim.startLevel);
        Assert.Equal(19, anim.lastLevel);
        Assert.Equal(9, anim.comboPoints);
        Assert.Equal(12, anim.upgradePoints);
        // The extra rewards alternate between a specials bar and a squad, three bars and two
        // squads, matching four bars and three squads in total.
        Assert.Equal("+1 Specials Bar\n+1 Squad\n+1 Specials Bar\n+1 Squad\n+1 Specials Bar\n", anim.extraMessage);
        Assert.Contains("reachLevel20", SteamUserStats.achieved);
    }

    [Fact]
    public void AddExperience_FromLevel40_GivesFriendlyHeroesAScaledShareAndTheBonus() {
        GameState.Init(GameState.GameMode.Campaign);
        // Both heroes are built the same way, and the second argument alone marks the foe.
        Overmap_Hero friend = new Overmap_Hero(new Vector2(0, 0), false, 100, null, 3);
        Overmap_Hero foe = new Overmap_Hero(new Vector2(0, 0), true, 100, null, 3);
        Overmap.heroList.Add(friend);
        Overmap.heroList.Add(foe);
        GameState.playerInfo.level = 40;

        GameState.playerInfo.AddExperience(50);

        // From level 40 on, 50 experience gives the friendly hero 80 and the player 83, while the
        // foe gets nothing.
        Assert.Equal(80, friend.heroInfo.experience);
        Assert.Equal(0, foe.heroInfo.experience);
        Assert.Equal(83, GameState.playerInfo.experience);
    }

    [Fact]
    public void AddExperience_AtMaxLevel_KeepsTheBarFull() {
        GameState.Init(GameState.GameMode.NewGamePlus);

        // At level 150 the level stays put and the bar is held at 1 rather than filling again.
        GameState.playerInfo.AddExperience(500);

        Assert.Equal("150", GameState.playerInfo.GetLevelString());
        Assert.Equal(1f, GameState.playerInfo.GetExperienceBarSize());
    }

    [Fact]
    public void Combos_AreUpgradedWithComboPointsAndGiveTheirEffects() {
        GameState.Init(GameState.GameMode.Campaign);
        GameState.ComboInfo combos = GameState.comboInfo;
        combos.comboPoints = 6;

        // The three Whirlwind upgrades use up all six points, so a fourth fails and the combo
        // counts as maxed for the achievement.
        for (int i = 0; i < 3; i++) Assert.True(combos.TryUpgrade(Player.Combo.Whirlwind));
        Assert.False(combos.TryUpgrade(Player.Combo.Whirlwind));

        Assert.Equal(0, combos.comboPoints);
        // Effects are typed per combo: Whirlwind gives one float, Spike a pair, and Bolt, never
        // learned here, gives 0.
        Assert.Equal(50f, (float)combos.GetEffect(Player.Combo.Whirlwind));
        Assert.Equal(new[] { 50f, 60f }, (float[])combos.GetEffect(Player.Combo.Spike));
        Assert.Equal(0f, (float)combos.GetEffect(Player.Combo.Bolt));
        // Known combos are the starting Spike plus any upgraded one, in that order.
        Assert.Equal(new[] { Player.Combo.Spike, Player.Combo.Whirlwind }, combos.GetKnownCombos());
        Assert.Contains("maxOutOneCombo", SteamUserStats.achieved);
        // Name, bar cost and button sequence are static lookups that need no running game.
        Assert.Equal("Super Slash", GameState.ComboInfo.GetComboText(Player.Combo.SuperSlash));
        Assert.Equal(4, GameState.ComboInfo.GetComboBarCost(Player.Combo.SuperSlash));
        Player.GamepadButton x = Player.GamepadButton.X, y = Player.GamepadButton.Y;
        Assert.Equal(new[] { x, y, x, y }, GameState.ComboInfo.GetComboButtons(Player.Combo.Flurry));
    }

    [Fact]
    public void SaveLoad_KeepsTheGameInAFileAndLinksThePlayersHero() {
        // The constructor deleted the save file, so loading reports failure.
        Assert.False(SaveLoad.Load());
        GameState.Init(GameState.GameMode.NewGamePlus);
        Overmap.SpawnInitialHeroes(Overmap.Map.Large);
        // Two heroes were already spawned, so this one sits at index 2 of the hero list.
        Overmap_Hero hero = new Overmap_Hero(new Vector2(100, 100), false, 20, Overmap.regionList[0], 1);
        Overmap.heroList.Add(hero);
        GameState.playerInfo.overmapHero = hero;
        GameState.AddGold(123);
        GameState.overmapTimer = 12.345f;
        GameState.playerInfo.playerName = "Ann";
        string save = GameState.Save();
        SaveLoad.AutoSave();
        GameState.ResetInit();
        GameState.Init(GameState.GameMode.Campaign);

        // Load replaces the Campaign game just made with the saved New Game Plus one, and the
        // fresh Save string must match the first one exactly.
        Assert.True(SaveLoad.Load());

        Assert.Equal(save, GameState.Save());
        Assert.True(GameState.IsGameMode_NewGamePlus());
        Assert.Equal(123, GameState.GetGold());
        Assert.Equal(12.345f, GameState.overmapTimer, 3);
        Assert.Equal("Ann", GameState.playerInfo.playerName);
        Assert.Equal(4, GameState.playerSquadList.Count);
        Assert.Equal(3, GameState.comboInfo.GetLevel(Player.Combo.Bolt));
        // Loading builds new hero objects, and the player's hero is linked to the new one at the
        // same index, not to the old object.
        Assert.Same(Overmap.heroList[2], GameState.playerInfo.overmapHero);
        Assert.NotSame(hero, GameState.playerInfo.overmapHero);
        // The link table is cleared to null once loading has finished.
        Assert.Null(SaveLoad.LinkReferences);
    }

    [Fact]
    public void SaveLoad_OfAnOldSave_FixesTheGreenSquadAndTheKnightsParts() {
        GameState.Init(GameState.GameMode.Campaign);
        Overmap.SpawnInitialHeroes(Overmap.Map.Large);
        // Two squad upgrades give a third squad, at index 2, whose colour is then set to pure
        // green.
        GameState.overmapUpgrades.UpgradeSquads();
        GameState.overmapUpgrades.UpgradeSquads();
        GameState.playerSquadList[2].squadColor = new Color(0f, 1f, 0f, 1f);
        GameState.Skeleton skeleton = (GameState.Skeleton)GameState.playerInfo.skeleton;
        skeleton.helmetIndex = 2;
        skeleton.bodyIndex = 3;
        skeleton.weaponIndex = 4;
        skeleton.weaponSecondaryIndex = 1;
        SaveLoad.AutoSave();
        string[] lines = File.ReadAllLines(SavePath);
        // The first line is rewritten to an older value, so Load applies its fix-ups for old
        // saves.
        lines[0] = "0.01";
        File.WriteAllLines(SavePath, lines);

        SaveLoad.Load();

        // The old pure green becomes this green, and helmet, body, weapon and second weapon move
        // from 2, 3, 4 and 1 to 10, 11, 12 and 6.
        Assert.Equal(MyUtils.GetColor255(133f, 193f, 55f, 255f), GameState.playerSquadList[2].squadColor);
        skeleton = (GameState.Skeleton)GameState.playerInfo.skeleton;
        Assert.Equal(new[] { 10, 11, 12, 6 }, new[] { skeleton.helmetIndex, skeleton.bodyIndex, skeleton.weaponIndex, skeleton.weaponSecondaryIndex });
        Assert.Equal(MyUtils.GetColor255(62f, 117f, 182f, 255f), GameState.playerSquadList[0].squadColor);
    }

    [Fact]
    public void Skeletons_StepTheirPartsWithinTheirSidesPool() {
        GameState.Skeleton skeleton = new GameState.Skeleton(false, false);
        // Starting at the top of the helmet pool and the last skin colour, one step forward wraps
        // each back to the start: helmet 15 goes to 8 and skin 8 goes to 0.
        skeleton.helmetIndex = 15;
        skeleton.skinColorIndex = 8;

        skeleton.NextHelmet();
        skeleton.NextSkinColor();
        Assert.Equal(8, skeleton.helmetIndex);
        Assert.Equal(0, skeleton.skinColorIndex);
        skeleton.PrevHelmet();
        Assert.Equal(15, skeleton.helmetIndex);

        // Enemy skeletons are random and come in two kinds, so ten draws check that either kind
        // stays in its own pool.
        for (int i = 0; i < 10; i++) {
            ISkeleton enemy = GameState.Skeleton.GetNewSkeleton(true, true);
            if (enemy is GameState.Skeleton parts) Assert.InRange(parts.bodyIndex, 0, 7);
            else Assert.Contains(((GameState.SkeletonFullKnight)enemy).fullKnightSpriteName, new[] { "FullKnight_0", "FullKnight_1" });
        }
        GameState.SkeletonFullKnight knight = new GameState.SkeletonFullKnight(false, GameSettings.GetDefaultFullKnight(), false);
        // Stepping a non-enemy full knight goes to FullKnight_3 and then to FullKnight_2.
        knight.NextKnight();
        Assert.Equal("FullKnight_3", knight.fullKnightSpriteName);
        knight.NextKnight();
        Assert.Equal("FullKnight_2", knight.fullKnightSpriteName);
    }

    [Fact]
    public void Skeletons_LoadBackFromEachSaveForm() {
        GameState.Skeleton skeleton = new GameState.Skeleton(false, false);
        skeleton.NextWeapon();
        string save = skeleton.Save();

        // Save, LoadSkeleton and Clone must round-trip to the same string.
        Assert.Equal(save, ((GameState.Skeleton)GameState.Skeleton.LoadSkeleton(save)).Save());
        Assert.Equal(save, ((GameState.Skeleton)skeleton.Clone()).Save());
        // The sprite-index form holds 16 fields split by "&".
        Assert.Equal(16, MyUtils.SplitString(skeleton.Save_SpriteIndex(), "&").Length);
        // The sprite-name form brings back the part indices, the skin colour and the gloves flag.
        GameState.Skeleton byName = (GameState.Skeleton)GameState.Skeleton.LoadSkeleton_SpriteName(skeleton.Save_SpriteName());
        Assert.Equal(new[] { skeleton.helmetIndex, skeleton.bodyIndex, skeleton.weaponIndex, skeleton.weaponSecondaryIndex, skeleton.skinColorIndex },
            new[] { byName.helmetIndex, byName.bodyIndex, byName.weaponIndex, byName.weaponSecondaryIndex, byName.skinColorIndex });
        Assert.Equal(skeleton.usingGloves, byName.usingGloves);

        GameState.SkeletonFullKnight knight = new GameState.SkeletonFullKnight(true, "FullKnight_1", false);
        // LoadSkeleton also recognises a full knight's save and returns that kind.
        Assert.Equal("FullKnight_1", ((GameState.SkeletonFullKnight)GameState.Skeleton.LoadSkeleton(knight.Save())).fullKnightSpriteName);
        GameState.SkeletonFullKnight knightByName = (GameState.SkeletonFullKnight)GameState.Skeleton.LoadSkeleton_SpriteName(knight.Save_SpriteName());
        Assert.True(knightByName.isEnemy);
        Assert.Null(GameState.Skeleton.LoadSkeleton(""));
    }

    [Fact]
    public void SpriteSheets_AreBuiltFromThePartsAndHalvedForTheOvermap() {
        // Sprite sheets are built from part sprites, so a SpriteHolder must exist first.
        new GameObject("SpriteHolder", typeof(SpriteHolder));
        GameState.Skeleton skeleton = new GameState.Skeleton(false, false);

        Texture2D sheet = skeleton.GetSkeletonSpriteSheet();
        Assert.Equal(1024, sheet.width);
        Assert.Equal("Spritesheet_" + skeleton.randomId, sheet.name);
        // The sheet is cached, so a second call returns the same texture.
        Assert.Same(sheet, skeleton.GetSkeletonSpriteSheet());
        // The overmap sheet is normally built at half size.
        Assert.Equal(512, skeleton.GetSkeletonSpriteSheetOvermap().height);

        skeleton.SetForceHighQualityOvermapSpritesheet(true);
        skeleton.ReBuildSpriteSheet();
        // Rebuilding frees the old texture on the next frame, after which Unity's overloaded
        // equality compares it to null.
        EngineLoop.Step(1f / 30f);
        Assert.True(sheet == null);
        // Forcing high quality keeps the overmap sheet at the full 1024.
        Assert.Equal(1024, skeleton.GetSkeletonSpriteSheetOvermap().width);

        GameState.SkeletonFullKnight knight = new GameState.SkeletonFullKnight(true, "FullKnight_0", true);
        // A full knight made with its last argument true still gets the halved overmap sheet.
        Assert.Equal(512, knight.GetSkeletonSpriteSheetOvermap().width);
        Assert.False(EngineLoop.QuitRequested);
    }

    [Fact]
    public void SpriteSheet_ThatFailsToBuild_TurnsOnLowMemoryModeAndQuits() {
        GameState.Skeleton skeleton = new GameState.Skeleton(false, false);
        // There is no helmet at index 99, so building fails.
        skeleton.helmetIndex = 99;

        skeleton.ReBuildSpriteSheet();

        // A failed build switches on low-memory mode, stores it in PlayerPrefs so the next start
        // uses it, and asks the engine to quit.
        Assert.True(Options.LowMemoryMode);
        Assert.Equal(1, PlayerPrefs.GetInt("LowMemoryMode"));
        Assert.True(EngineLoop.QuitRequested);
    }

    [Fact]
    public void CampaignQueries_FollowThePlayersLevel() {
        // With no player info yet, buildings are refused rather than read from a level.
        GameState.playerInfo = null;
        Assert.False(GameState.CanBuildOvermapBuildings());
        GameState.Init(GameState.GameMode.Campaign);
        // The levels sit on each side of the thresholds: the massive boost is on from 59 to 74 and
        // again from 99 to 114, and buildings open from level 19.
        int[] levels = { 18, 19, 58, 59, 74, 75, 99, 114, 115 };
        bool[] boost = { false, false, false, true, true, false, true, true, false };
        for (int i = 0; i < levels.Length; i++) {
            GameState.playerInfo.level = levels[i];
            Assert.Equal(boost[i], GameState.IsEnemyMidGameMassiveBoostActive());
            Assert.Equal(levels[i] >= 19, GameState.CanBuildOvermapBuildings());
        }
        // A new game has fought no battles yet.
        Assert.Equal(0, GameState.GetSessionBattleCount());
    }

}
