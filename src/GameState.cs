/*
 * Keeps the player's campaign progress as static data and runs the overmap tutorial as a state
 * machine. Init or Load fills the shared statics (gold, upgrades, player stats and experience,
 * combo levels, squads, tutorial flags, game mode); both return early while isInit is set, so
 * ResetInit must run before either on a new overmap load. OvermapScene_Loaded and GameScene_Loaded
 * register Event_Callback and branch on the private State value to show chained Window_Message
 * prompts and spawn scripted heroes and roamers, while the callback advances State when game
 * events arrive. Save joins every section with its own separator string and Load reads them back
 * by position, filling defaults for fields that shorter saves lack. The nested Skeleton types
 * build character sprite sheets on demand and serialize their appearance choices.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using myNameSpace;

public static class GameState
{
    /// <summary>
    /// Upgrade levels bought on the overmap. Init replaces it with a fresh object and Load with
    /// OvermapUpgrades.Load; PlayerInfo reads it through GameState for the army cap, and the
    /// recruit-space check reads it too.
    /// </summary>
    public static GameState.OvermapUpgrades overmapUpgrades;
    /// <summary>
    /// The player's level, experience, upgrade points, appearance and army.
    /// CanBuildOvermapBuildings tests it for null, so that check can be called before Init or Load
    /// has run.
    /// </summary>
    public static GameState.PlayerInfo playerInfo;

    /// <summary>
    /// Combo unlock levels and combo points. PlayerInfo.AddExperience adds combo points to this
    /// object directly, so it must exist before any experience is granted.
    /// </summary>
    public static GameState.ComboInfo comboInfo;
    /// <summary>
    /// Starts with one squad bound to the X button. OvermapUpgrades.UpgradeSquads appends the Y, A
    /// and B squads in that order, so the list must be created before any squad upgrade runs.
    /// </summary>
    public static List<SquadInfo> playerSquadList;
    /// <summary>
    /// When true at the end of OvermapScene_Loaded, SaveLoad.AutoSave is called. ResetInit and the
    /// TutorialComplete branch both set it false.
    /// </summary>
    public static bool autosave = false;

    /// <summary>
    /// Private so every change goes through AddGold or RemoveGold, which also record stats and
    /// broadcast GameState_GoldChanged. Init sets it to 0 and Load restores it from the first save
    /// field.
    /// </summary>
    private static int gold = 0;
    /// <summary>
    /// Palettes filled by InitConstantArrays. GetSkinColor and GetHairColor index into them without
    /// bounds checks, and they stay null until Init or Load has run.
    /// </summary>
    private static Color[] skinColorArray;
    private static Color[] hairColorArray;
    /// <summary>
    /// Saved through MyUtils.Save_Float with a factor of 1000 and read back with the same factor.
    /// Init clears it to 0.
    /// </summary>
    public static float overmapTimer = 0f;
    /// <summary>
    /// Makes Init and Load one-shot. Whichever runs first sets it, the other then returns at once,
    /// and only ResetInit clears it again.
    /// </summary>
    private static bool isInit = false;

    /// <summary>
    /// Current tutorial step. Event_Callback and the two scene-loaded methods move it forward, and
    /// it is saved by enum name at index 5 of the save string.
    /// </summary>
    private static State state = State.None;
    /// <summary>
    /// One-shot flags for tutorial messages and the scripted hero spawn. Each is saved so the
    /// message or event does not repeat after a reload; ResetInit clears them before Load restores
    /// the saved values.
    /// </summary>
    private static bool b_HasShownTutorial_Reinforcements = false;
    private static bool b_HasShown_OvermapBuildings = false;
    private static bool b_HasShown_MainCastleTaken = false;
    private static bool b_NinjaEventAlreadySpawned = false;
    /// <summary>
    /// Counts battle scenes entered since the last ResetInit and is not saved. The scripted spawn
    /// in the Waiting branch needs it to be at least 1, so that event cannot fire on the overmap
    /// load that comes before the session's first battle.
    /// </summary>
    private static int session_BattleCount = 0;
    /// <summary>
    /// These counters rise by one in each GameScene_Loaded and are cleared by ResetInit. They are
    /// public so other code can read and reset them, and they are not part of the save string.
    /// </summary>
    public static int session_Twitch_LastScreamer = 0;
    public static int session_Twitch_LastReinforcements = 0;
    public static int session_Twitch_LastMeteorShower = 0;
    /// <summary>
    /// Set by Init, SetGameMode or Load, and Load defaults it to Campaign for saves that lack the
    /// field. The IsGameMode_* helpers compare against it.
    /// </summary>
    private static GameMode activeGameMode;

    //Should be reset/init for every Load Overmap Sceene
    public static void ResetInit()
    {
        // Clearing isInit here is what lets the next Init or Load run. The data objects (gold,
        // playerInfo and the rest) are left in place and get replaced by whichever of those runs
        // next. The other resets matter for Init, since Load overwrites state and the flags from
        // the save.
        isInit = false;
        autosave = false;
        state = State.None;
        b_HasShownTutorial_Reinforcements = false;
        b_HasShown_OvermapBuildings = false;
        b_HasShown_MainCastleTaken = false;
        b_NinjaEventAlreadySpawned = false;
        session_BattleCount = 0;
        session_Twitch_LastScreamer = 0;
        session_Twitch_LastReinforcements = 0;
        session_Twitch_LastMeteorShower = 0;
    }

    /// <summary>
    /// Starts a new game: builds fresh upgrade, player, combo and squad objects, then applies the
    /// per-mode setup. Campaign only unlocks the first combo level and keeps State.None, so the
    /// tutorial chain begins. NewGamePlus maxes every stat and jumps to State.Waiting, and the two
    /// multiplayer modes grant 999 upgrade and combo points, an empty army and a state with no
    /// tutorial branch. Does nothing if isInit is already set.
    /// </summary>
    public static void Init(GameMode gameMode) {
        if(isInit) return;
		isInit = true;

        // The palettes must exist before any Skeleton asks for a colour; they are rebuilt on each
        // fresh Init.
        InitConstantArrays();
        gold = 0;
		overmapUpgrades = new OvermapUpgrades();
		playerInfo = new PlayerInfo();
		comboInfo = new ComboInfo();
		playerSquadList = new List<SquadInfo>();
        // The starting squad. Its button and colour open the same sequence that UpgradeSquads
        // continues with Y, A and B.
        playerSquadList.Add(new SquadInfo(Player.GamepadButton.X, MyUtils.GetColor255(62f, 117f, 182f, 255f)));
        activeGameMode = gameMode;
        switch (activeGameMode)
        {
            case GameMode.Campaign:
                // Spike level 1 makes IsComboUnlocked(Spike) true from the start, so the player
                // has one combo before spending any combo points.
                comboInfo.spike = 1;
                break;
            case GameMode.NewGamePlus:
                // Waiting skips every tutorial step. The two flags below are preset so the
                // reinforcements hint and the buildings hint, which the maxed level would
                // otherwise qualify for, are not shown.
                state = State.Waiting;
                playerInfo.SetupMaxLevel();
                comboInfo.SetupMaxLevel();
                // OvermapUpgrades.SetupMaxLevel calls UpgradeSquads three times, which appends
                // three squads to playerSquadList. That works here because the list was created
                // with its first squad above.
                overmapUpgrades.SetupMaxLevel();
                b_HasShownTutorial_Reinforcements = true;
                b_HasShown_OvermapBuildings = true;
                playerInfo.GetArmy().soldierAmount = 50;
                Steamworks_Stats.TryAchievement("startNewGamePlus");
                break;
            case GameMode.Multiplayer_Lobby:
            case GameMode.Multiplayer_Defense:
                // No branch in OvermapScene_Loaded, GameScene_Loaded or ShouldForceAttackVillage
                // matches this state. Multiplayer sessions therefore get no tutorial prompts and
                // are not steered toward the village.
                state = State.Multiplayer_Lobby_Waiting;
                playerInfo.upgradePoints = 999;
                comboInfo.comboPoints = 999;
                // Level 3 maps to four specials bars in GetSpecialsBarsMax, the top of that table.
                playerInfo.upgradeLevelSpecialsBarsMax = 3;
                // Healing at level 1 starts unlocked, alongside whatever the 999 combo points buy.
                comboInfo.healing = 1;
                b_HasShownTutorial_Reinforcements = true;
                b_HasShown_OvermapBuildings = true;
                playerInfo.GetArmy().soldierAmount = 0;
                break;
            default:
                break;
        }
        overmapTimer = 0f;
	}

    /// <summary>
    /// Session-only count: it is not saved and ResetInit clears it, so it counts battles since the
    /// overmap scene last reset.
    /// </summary>
    public static int GetSessionBattleCount()
    {
        return session_BattleCount;
    }

    /// <summary>
    /// Only changes the mode value; unlike Init it applies none of the per-mode setup.
    /// </summary>
    public static void SetGameMode(GameMode gameMode)
    {
        activeGameMode = gameMode;
    }

    public static GameMode GetGameMode()
    {
        return activeGameMode;
    }

    public static bool IsGameMode_NewGamePlus()
    {
        return activeGameMode == GameMode.NewGamePlus;
    }

    public static bool IsGameMode_Campaign()
    {
        return activeGameMode == GameMode.Campaign;
    }

    public static bool IsGameMode_Multiplayer_Lobby()
    {
        return activeGameMode == GameMode.Multiplayer_Lobby;
    }

    public static bool IsGameMode_Multiplayer_Defense()
    {
        return activeGameMode == GameMode.Multiplayer_Defense;
    }

    /// <summary>
    /// True for both multiplayer modes. Use this instead of the two single-mode checks when the
    /// difference does not matter.
    /// </summary>
    public static bool IsGameMode_Multiplayer()
    {
        return activeGameMode == GameMode.Multiplayer_Lobby || activeGameMode == GameMode.Multiplayer_Defense;
    }

    /// <summary>
    /// Compares the live count of friendly heroes with the cap from the max-friendly-knights
    /// upgrade (2, 4, 8, 11 or 15 for levels 0 to 4). The test is strictly less than, so at 2 of 2
    /// no recruit is allowed.
    /// </summary>
    public static bool PlayerHasSpaceToRecruitFriendlyKnight()
    {
        return Overmap.GetFriendlyHeroAmount() < GameState.overmapUpgrades.GetMaxFriendlyKnights();
    }

    /// <summary>
    /// Receives broadcasts once OvermapScene_Loaded or GameScene_Loaded has registered it. Two
    /// triggers show one-off tutorial hints. The other two advance the knight tutorial from
    /// WaitingForFirstRecruitedKnight to SelectKnightToOrder and then to Waiting, each only when
    /// State matches, so repeated events are ignored.
    /// </summary>
    private static void Event_Callback(Event_Trigger trigger, object obj)
    {
        switch (trigger)
        {
            case Event_Trigger.CapturePointTaken:
                if (GameState_TutorialVillage.active)
                {
                    // Counts the capture points still held by the enemy after the capture, and
                    // shows the hint to take the next one when exactly one remains. Example: with
                    // three points, taking the second leaves one enemy point and shows the hint,
                    // while taking the first leaves two and shows nothing.
                    int i = 0;
                    foreach (CapturePoint cp in CapturePoint.instanceList)
                        if (cp.IsEnemy()) i++;
                    if (i == 1)
                    {
                        Window_Tutorial.Show(Window_Tutorial.State.VillageNode_TakeOverNextCapturePoint);
                        // FunctionTimer hides the hint after 10 seconds instead of waiting for
                        // input.
                        FunctionTimer.NewTimer(delegate()
                        {
                            Window_Tutorial.Hide(Window_Tutorial.State.VillageNode_TakeOverNextCapturePoint);
                        }, 10f);
                    }
                }
                break;
            case Event_Trigger.HasIncomingReinforcements:
                // Shown at most once per save, because the flag is set before the window opens and
                // is saved. It is skipped inside the tutorial village, and Init presets the flag
                // for NewGamePlus and multiplayer.
                if (!b_HasShownTutorial_Reinforcements && !GameState_TutorialVillage.active)
                {
                    b_HasShownTutorial_Reinforcements = true;
                    // Stays up for seven seconds, then FunctionTimer hides it.
                    Window_Tutorial.Show(Window_Tutorial.State.IncomingReinforcements);
                    FunctionTimer.NewTimer(delegate ()
                    {
                        Window_Tutorial.Hide(Window_Tutorial.State.IncomingReinforcements);
                    }, 7f);
                }
                break;
            case Event_Trigger.Overmap_HeroSpawned:
                // State is advanced before the message chain starts, so a second hero spawn during
                // the chain does not restart it.
                if (state == State.WaitingForFirstRecruitedKnight)
                {
                    state = State.SelectKnightToOrder;
                    // Overmap input stays off through the first two messages. The second message's
                    // callback turns it back on, before the steps that ask the player to open
                    // windows.
                    OvermapControls.isEnabled = false;
                    // Each Window_Message.Show here takes the text, a callback that shows the next
                    // message, and a condition delegate or null. The conditions in this chain test
                    // first Window_PlayerUpgrades_2 and then Window_HeroOrders for visibility,
                    // which ties each step to the window the player is told to open.
                    Window_Message.Show(Localization.GetString(Localization.Key.WereGoingToNeedAllTheHelp), delegate()
                    {
                        Window_Message.Show(Localization.GetString(Localization.Key.WeCanTellTheKnight), delegate ()
                        {
                            OvermapControls.isEnabled = true;
                            // The key hint reads "SELECT" for gamepad input. Otherwise "" +
                            // Options.K_SelectButton turns the configured key into its string
                            // form.
                            Window_Message.Show(Localization.GetString(Localization.Key.OpenTheInfoWindow, new string[] { (InputHandler.IsActiveInput_Gamepad() ? "SELECT" : "" + Options.K_SelectButton)}), delegate()
                            {
                                Window_Message.Show(Localization.GetString(Localization.Key.SwitchToTheKnightsTab, new string[] { (InputHandler.IsActiveInput_Gamepad() ? "RB" : "" + Options.K_Menu_Next) }), delegate()
                                {
                                    Window_Message.Show(Localization.GetString(Localization.Key.HereWeSeeTheListOfKnights), delegate ()
                                    {

                                    }, delegate ()
                                    {
                                        // Returns false on every call, so the last message has no
                                        // condition that ever reports true.
                                        return false;
                                    });
                                }, delegate ()
                                {
                                    return Window_HeroOrders.IsVisible_Static();
                                });
                            }, delegate ()
                            {
                                return Window_PlayerUpgrades_2.IsVisible_Static();
                            });
                        }, null);
                    }, null);
                }
                break;
            case Event_Trigger.Window_HeroOrders_OrderingHero:
                // Reached when the player starts ordering a hero after the previous step.
                // Switching to Waiting ends the tutorial chain, and the Waiting branch of
                // OvermapScene_Loaded takes over on later loads.
                if (state == State.SelectKnightToOrder)
                {
                    state = State.Waiting;
                    // Captured by the condition delegate below. Each call subtracts
                    // Time.unscaledDeltaTime, so the countdown ignores Time.timeScale, and the
                    // condition turns true once 15 unscaled seconds have been subtracted.
                    float timer = 15f;
                    Window_Message.Show(Localization.GetString(Localization.Key.NowYouCanMoveTheCursor), delegate ()
                    {

                    }, delegate()
                    {
                        timer -= Time.unscaledDeltaTime;
                        return timer <= 0f;
                    });
                }
                break;
            default: break;
        }
    }

    /// <summary>
    /// Runs on each overmap scene load. It registers Event_Callback, lets every roamer, convoy and
    /// hero re-test its boost or penalty, performs the action for the current State, and autosaves
    /// if the flag is still set. The TutorialComplete branch moves State forward only when its
    /// chain ends, so reloading mid-chain replays it; the later tutorial branches advance State
    /// before showing their messages.
    /// </summary>
    public static void OvermapScene_Loaded()
    {
        Event_Speaker.Add_Listener(Event_Callback, "GameState");

        // These loops run before the state switch, so heroes added by the scripted spawns in the
        // Waiting branch below are not tested on this load.
        foreach (Overmap_Roamer roamer in Overmap.roamerList)
        {
            roamer.TestBoostPenalty();
        }
        foreach (Overmap_Convoy c in Overmap.convoyList)
        {
            c.TestEnemyMinionBoost();
        }
        foreach (Overmap_Hero hero in Overmap.heroList)
        {
            hero.TestBoostPenalty();
        }

        switch (state)
        {
            case State.TutorialComplete:
                // Clearing autosave here skips the save at the end of this method on the load that
                // starts the post-tutorial messages.
                autosave = false;
				OvermapControls.isEnabled = false;
                Window_Message.Show(Localization.GetString(Localization.Key.WeManagedToGetOut), delegate()
                {
                    Window_Message.Show(Localization.GetString(Localization.Key.NowWeNeedToFight), delegate()
                    {
                        // Overriding GetCameraFollowPosition pins the camera on a fixed map point
                        // while the message is open. The last callback sets it back to null, which
                        // hands the camera back to its normal follow behaviour.
                        OvermapHandler.GetCameraFollowPosition = delegate()
                        {
                            return new Vector3(740, 90);
                        }; 
                        Window_Message.Show(Localization.GetString(Localization.Key.WeWillNeedResources), delegate ()
                        {
                            OvermapHandler.GetCameraFollowPosition = null;
                            OvermapControls.isEnabled =  true;
                            // State changes only after the third message is closed. If the overmap
                            // reloads earlier, this branch runs again from the first message.
                            state = State.WaitingForVillage;
                        }, null);
                    }, null);
                }, null);
                break;
            // There is nothing to show on the overmap in this state. ShouldForceAttackVillage
            // returns true, and GameScene_Loaded starts the tutorial village on the next battle.
            case State.WaitingForVillage:

                break;
            case State.Waiting:
                // Three checks run in this state. The first is a one-shot event on the large map
                // once region 18 is no longer enemy: it restocks regions 25 and 32 if the player
                // holds them, spawns four heroes and shows two messages. Regions are addressed by
                // their index in Overmap.regionList.
                if (!b_HasShown_MainCastleTaken && Overmap.map == Overmap.Map.Large && !Overmap.regionList[18].IsEnemy())
                {
                    b_HasShown_MainCastleTaken = true;

                    // For each node and the castle, soldierAmount is set to 0 before
                    // OvermapBattleOver(false) and to its final value only afterwards, so that
                    // call runs on an empty army. The castle ends at 300 soldiers and each node at
                    // 200.
                    if (!Overmap.regionList[25].IsEnemy())
                    {
                        foreach (OvermapNode node in Overmap.regionList[25].nodeList)
                        {
                            node.GetArmy().soldierAmount = 0;
                            node.OvermapBattleOver(false);
                        }
                        Overmap.regionList[25].castle.GetArmy().soldierAmount = 0;
                        Overmap.regionList[25].castle.OvermapBattleOver(false);
                        Overmap.regionList[25].castle.GetArmy().soldierAmount = 300;
                        foreach (OvermapNode node in Overmap.regionList[25].nodeList)
                        {
                            node.GetArmy().soldierAmount = 200;
                        }
                    }

                    if (!Overmap.regionList[32].IsEnemy())
                    {
                        foreach (OvermapNode node in Overmap.regionList[32].nodeList)
                        {
                            node.GetArmy().soldierAmount = 0;
                            node.OvermapBattleOver(false);
                        }
                        Overmap.regionList[32].castle.GetArmy().soldierAmount = 0;
                        Overmap.regionList[32].castle.OvermapBattleOver(false);
                        Overmap.regionList[32].castle.GetArmy().soldierAmount = 300;
                        foreach (OvermapNode node in Overmap.regionList[32].nodeList)
                        {
                            node.GetArmy().soldierAmount = 200;
                        }
                    }

                    //Spawn heroes
                    Overmap_Hero hero = new Overmap_Hero(new Vector2(1202, 914), true, 150, Overmap.regionList[32], 5);
                    // Each spawned hero gets 500 soldiers, and the constructor's other literals
                    // are passed unchanged. Two go into region 32 and two into region 25, whether
                    // or not the player holds those regions.
                    hero.GetArmy().soldierAmount = 500;
                    Overmap.heroList.Add(hero);

                    hero = new Overmap_Hero(new Vector2(1211, 892), true, 150, Overmap.regionList[32], 5);
                    hero.GetArmy().soldierAmount = 500;
                    Overmap.heroList.Add(hero);

                    hero = new Overmap_Hero(new Vector2(446, 855), true, 150, Overmap.regionList[25], 5);
                    hero.GetArmy().soldierAmount = 500;
                    Overmap.heroList.Add(hero);

                    hero = new Overmap_Hero(new Vector2(433, 819), true, 150, Overmap.regionList[25], 5);
                    hero.GetArmy().soldierAmount = 500;
                    Overmap.heroList.Add(hero);

                    // Input is disabled for the two messages and re-enabled in the second one's
                    // callback; no camera override is used here.
                    OvermapControls.isEnabled = false;
                    Window_Message.Show(Localization.GetString(Localization.Key.TheThroneIsOurs), delegate ()
                    {

                        Window_Message.Show(Localization.GetString(Localization.Key.NowLetsTakeOverTheRemaining), delegate ()
                        {
                            OvermapControls.isEnabled = true;
                        }, null);
                    }, null);
                }

                // The buildings hint fires once, on the first overmap load where
                // CanBuildOvermapBuildings is true (level index 19 or more). The scripted spawn
                // below sits in the else branch, so on the load that shows this hint the spawn
                // check waits until the next load.
                if (CanBuildOvermapBuildings() && !b_HasShown_OvermapBuildings)
                {
                    b_HasShown_OvermapBuildings = true;
                    // Countdown for the key hint, used by the condition delegate below in unscaled
                    // seconds. Once 20 seconds have been subtracted the condition reports true.
                    float timer = 20f;
                    OvermapControls.isEnabled = false;
                    Window_Message.Show(Localization.GetString(Localization.Key.YouCanNowConstructBuildings), delegate ()
                    {
                        OvermapControls.isEnabled = true;
                        // Key label: "LB" on gamepad, otherwise the configured Options.K_Menu_Prev
                        // key as text.
                        Window_Message.Show(Localization.GetString(Localization.Key.Press_Key, new string[] { (InputHandler.IsActiveInput_Gamepad() ? "LB" : "" + Options.K_Menu_Prev)}), delegate ()
                        {
                        
                        }, delegate()
                        {
                            timer -= Time.unscaledDeltaTime;
                            return timer <= 0f;
                        });
                    }, null);
                }
                else if (!b_NinjaEventAlreadySpawned && session_BattleCount >= 1 && playerInfo.level >= 39 && Overmap.map == Overmap.Map.Large)
                {
                    // Needs at least one of regions 25, 32 and 18 still enemy and at least one of
                    // regions 10, 19, 21, 22 and 28 not enemy. The outer conditions must also
                    // hold: not yet spawned, at least one battle this session, level index 39 or
                    // more, and the large map.
                    if (Overmap.regionList[25].IsEnemy() || Overmap.regionList[32].IsEnemy() || Overmap.regionList[18].IsEnemy())
                    {
                        if(!Overmap.regionList[10].IsEnemy() || !Overmap.regionList[19].IsEnemy() || !Overmap.regionList[21].IsEnemy() || !Overmap.regionList[22].IsEnemy() || !Overmap.regionList[28].IsEnemy())
                        {
                            // Set before spawning and saved, so the event happens at most once per
                            // save.
                            b_NinjaEventAlreadySpawned = true;

                            //Spawn heroes
                            Overmap_Hero hero = new Overmap_Hero(new Vector2(677, 316), true, 150, Overmap.regionList[3], 5);
                            // Five heroes with 300 soldiers each go to regions 3, 2, 2, 1 and 2.
                            // The first two use the literals 150 and 5, the rest use 100 and 3.
                            hero.GetArmy().soldierAmount = 300;
                            Overmap.heroList.Add(hero);

                            hero = new Overmap_Hero(new Vector2(823, 266), true, 150, Overmap.regionList[2], 5);
                            hero.GetArmy().soldierAmount = 300;
                            Overmap.heroList.Add(hero);

                            hero = new Overmap_Hero(new Vector2(803, 307), true, 100, Overmap.regionList[2], 3);
                            hero.GetArmy().soldierAmount = 300;
                            Overmap.heroList.Add(hero);

                            hero = new Overmap_Hero(new Vector2(663, 233), true, 100, Overmap.regionList[1], 3);
                            hero.GetArmy().soldierAmount = 300;
                            Overmap.heroList.Add(hero);

                            hero = new Overmap_Hero(new Vector2(914, 248), true, 100, Overmap.regionList[2], 3);
                            hero.GetArmy().soldierAmount = 300;
                            Overmap.heroList.Add(hero);

                            //Spawn soldiers
                            int castleIndex = 25;
                            // Picks which castle owns the spawned roamers, and the later check
                            // wins. When region 32 is not enemy the result is 18, whatever region
                            // 25 holds. It is 32 when 25 is not enemy but 32 is, and it stays 25
                            // only when both 25 and 32 are enemy.
                            if (!Overmap.regionList[25].IsEnemy()) castleIndex = 32;
                            if (!Overmap.regionList[32].IsEnemy()) castleIndex = 18;

                            // Five roamers go to each of regions 3, 2 and 1, placed at fixed
                            // points and given that region's roamerAreas. In each group three pass
                            // 200 as the last argument and two pass 150.
                            Overmap.regionList[castleIndex].castle.SpawnRoamer(new Vector3(683, 355), Overmap.regionList[3].roamerAreas, 200);
                            Overmap.regionList[castleIndex].castle.SpawnRoamer(new Vector3(733, 322), Overmap.regionList[3].roamerAreas, 200);
                            Overmap.regionList[castleIndex].castle.SpawnRoamer(new Vector3(671, 291), Overmap.regionList[3].roamerAreas, 200);
                            Overmap.regionList[castleIndex].castle.SpawnRoamer(new Vector3(708, 341), Overmap.regionList[3].roamerAreas, 150);
                            Overmap.regionList[castleIndex].castle.SpawnRoamer(new Vector3(741, 280), Overmap.regionList[3].roamerAreas, 150);

                            Overmap.regionList[castleIndex].castle.SpawnRoamer(new Vector3(835, 358), Overmap.regionList[2].roamerAreas, 200);
                            Overmap.regionList[castleIndex].castle.SpawnRoamer(new Vector3(891, 297), Overmap.regionList[2].roamerAreas, 200);
                            Overmap.regionList[castleIndex].castle.SpawnRoamer(new Vector3(780, 292), Overmap.regionList[2].roamerAreas, 200);
                            Overmap.regionList[castleIndex].castle.SpawnRoamer(new Vector3(758, 310), Overmap.regionList[2].roamerAreas, 150);
                            Overmap.regionList[castleIndex].castle.SpawnRoamer(new Vector3(820, 325), Overmap.regionList[2].roamerAreas, 150);

                            Overmap.regionList[castleIndex].castle.SpawnRoamer(new Vector3(695, 248), Overmap.regionList[1].roamerAreas, 200);
                            Overmap.regionList[castleIndex].castle.SpawnRoamer(new Vector3(830, 250), Overmap.regionList[1].roamerAreas, 200);
                            Overmap.regionList[castleIndex].castle.SpawnRoamer(new Vector3(741, 207), Overmap.regionList[1].roamerAreas, 200);
                            Overmap.regionList[castleIndex].castle.SpawnRoamer(new Vector3(865, 227), Overmap.regionList[1].roamerAreas, 150);
                            Overmap.regionList[castleIndex].castle.SpawnRoamer(new Vector3(788, 232), Overmap.regionList[1].roamerAreas, 150);

                            OvermapControls.isEnabled = false;
                            // The camera is pinned on a point near the spawn area for the two
                            // messages, and the final callback releases it along with input.
                            OvermapHandler.GetCameraFollowPosition = delegate ()
                            {
                                return new Vector3(740, 300);
                            }; 
                            Window_Message.Show(Localization.GetString(Localization.Key.TheEnemiesHaveInfiltrated), delegate ()
                            {
                                Window_Message.Show(Localization.GetString(Localization.Key.WeMustDefendOurLands), delegate ()
                                {
                                    OvermapHandler.GetCameraFollowPosition = null;
                                    OvermapControls.isEnabled = true;
                                }, null);
                            }, null);
                        }
                    }
                }
                break;
            // Entered after the tutorial village battle, since GameScene_Loaded sets it. State is
            // advanced before the message opens, so a reload after this point moves on to the
            // castle step instead of repeating the lesson.
            case State.TeachGrabReinforcements:
                OvermapControls.isEnabled = false;
                OvermapHandler.GetCameraFollowPosition = delegate()
                {
                    return new Vector3(770, 28);
                };
                state = State.WaitingToCaptureFirstCastle;
                Window_Message.Show(Localization.GetString(Localization.Key.WeTookSomeLosses), delegate ()
                {
                    OvermapHandler.GetCameraFollowPosition = null;
                    OvermapControls.isEnabled = true;
                }, null);
                break;
            case State.WaitingToCaptureFirstCastle:
                // Checked on each overmap load until region 0's castle is no longer enemy. State
                // then moves to WaitingForFirstRecruitedKnight at once, and the
                // Overmap_HeroSpawned event in Event_Callback continues from there.
                if(!Overmap.regionList[0].castle.IsEnemy())
                {
				    OvermapControls.isEnabled = false;
				    state = State.WaitingForFirstRecruitedKnight;
                    Window_Message.Show(Localization.GetString(Localization.Key.ThisRegionIsNowOurs), delegate()
                    {
                        Window_Message.Show(Localization.GetString(Localization.Key.ThereAreSomeKnightsToJoin), delegate()
                        {
                            // Input comes back after the second message, so the player can open
                            // the castle info window that the next step waits for.
                            OvermapControls.isEnabled = true;
                            Window_Message.Show(Localization.GetString(Localization.Key.OpenTheCastleInfo), delegate ()
                            {
                                Window_Message.Show(Localization.GetString(Localization.Key.SwitchToRecruitKnightsTab, new string[] { (InputHandler.IsActiveInput_Gamepad() ? "RB" : "" + Options.K_Menu_Next)}), delegate()
                                {
                                    // Declared inside the callback, so the four-second countdown
                                    // starts only when this message is reached.
                                    float timer = 4f;
                                    Window_Message.Show(Localization.GetString(Localization.Key.HereYouCanSeeTheKnights) + "\n" + Localization.GetString(Localization.Key.RecruitOneWhenYouCan), delegate ()
                                    {
                                    
                                    }, delegate ()
                                    {
                                        timer -= Time.unscaledDeltaTime;
                                        return timer <= 0f;
                                    });
                                }, delegate ()
                                {
                                    // This step's condition is the recruit window being visible.
                                    return Window_RecruitHero.IsVisible_Static();
                                });
                            }, delegate ()
                            {
                                // True only while the node info window is open on region 0's
                                // castle; any other node leaves the step waiting.
                                if (Window_NodeInfo.IsVisible_Static() && Window_NodeInfo.GetOvermapNode() == Overmap.regionList[0].castle)
                                    return true;
                                return false;
                            });
                        }, null);
                    }, null);
                }
                break;
			case State.WaitingForFirstRecruitedKnight:
                // Shows a five-second reminder on each overmap load while the player has not yet
                // recruited a knight. Event_Callback moves State on when a hero spawns.
                float timer2 = 5f;
			    Window_Message.Show(Localization.GetString(Localization.Key.RecruitAKnightWhenYouCan), delegate()
			    {
			        
			    }, delegate ()
			    {
                    timer2 -= Time.unscaledDeltaTime;
                    return timer2 <= 0f;
                });
			    break;
            case State.SelectKnightToOrder:
                // Replays the window-opening part of the knight tutorial on each overmap load
                // until Event_Callback sees a hero being ordered. Unlike the event path, input is
                // not disabled first.
                Window_Message.Show(Localization.GetString(Localization.Key.OpenTheInfoWindow, new string[] { (InputHandler.IsActiveInput_Gamepad() ? "SELECT" : "" + Options.K_SelectButton) }), delegate()
                {
                    Window_Message.Show(Localization.GetString(Localization.Key.SwitchToTheKnightsTab, new string[] { (InputHandler.IsActiveInput_Gamepad() ? "RB" : "" + Options.K_Menu_Next)}), delegate()
                    {
                        Window_Message.Show(Localization.GetString(Localization.Key.HereWeSeeTheListOfKnights), delegate ()
                        {
                        
                        }, delegate ()
                        {
                            return false;
                        });
                    }, delegate ()
                    {
                        return Window_HeroOrders.IsVisible_Static();
                    });
                }, delegate ()
                {
                    return Window_PlayerUpgrades_2.IsVisible_Static();
                });
                break;
            default: break;
        }
        // Runs last, after the state switch, so the branch for this load has already updated State
        // and the flags.
        if(autosave) SaveLoad.AutoSave();
    }

	/// <summary>
	/// Runs on each battle scene load. It bumps the session counters and registers Event_Callback.
	/// In WaitingForVillage it starts the tutorial village and moves State to
	/// TeachGrabReinforcements, so the next overmap load teaches reinforcements.
	/// </summary>
	public static void GameScene_Loaded()
    {
        // session_BattleCount reaching 1 here is what later allows the scripted spawn in the
        // Waiting branch of OvermapScene_Loaded.
        session_BattleCount++;
        session_Twitch_LastScreamer++;
        session_Twitch_LastReinforcements++;
        session_Twitch_LastMeteorShower++;
        Event_Speaker.Add_Listener(Event_Callback, "GameState");
        switch (state)
        {
            case State.WaitingForVillage:
                GameState_TutorialVillage.Begin();
                state = State.TeachGrabReinforcements;
                break;
            case State.Waiting:
                break;
            default: break;
        }
    }

    /// <summary>
    /// &amp;&amp; binds tighter than ||, so this is true for level indices 59 to 74 and 99 to 114
    /// inclusive. Example: 60 and 114 give true, while 75 and 115 give false. GetLevelString shows
    /// these ranges as levels 60 to 75 and 100 to 115.
    /// </summary>
    public static bool IsEnemyMidGameMassiveBoostActive()
    {
        return playerInfo.level >= 59 && playerInfo.level <= 74 || playerInfo.level >= 99 && !(playerInfo.level > 114);
    }

    public static bool CanBuildOvermapBuildings()
    {
        // Level index 19 is shown as level 20 by GetLevelString. The null test keeps this callable
        // before playerInfo exists.
        return playerInfo != null && playerInfo.level >= 19;
    }

    public static bool ShouldForceAttackVillage()
    {
        // True in the states before the village battle has started, including None, so the player
        // is steered to the village until GameScene_Loaded has begun it.
        return state == State.WaitingForVillage || state == State.None || state == State.TutorialComplete;
    }

    /// <summary>
    /// Answers an attack on a node other than the village. It pins the camera on the same point the
    /// TutorialComplete messages use, disables input, and restores both when the message closes.
    /// </summary>
    public static void PlayerTriedToAttackNonVillage()
    {
        OvermapHandler.GetCameraFollowPosition = delegate()
        {
            return new Vector3(740, 90);
        }; 
        OvermapControls.isEnabled = false;
        Window_Message.Show(Localization.GetString(Localization.Key.WeShouldReallyBegin), delegate()
        {
            OvermapHandler.GetCameraFollowPosition = null;
            OvermapControls.isEnabled = true;
        }, null);
    }

    /// <summary>
    /// Called at the end of the tutorial battle. It unlocks healing level 1, gives the player's
    /// army 50 soldiers, and sets TutorialComplete for the next overmap load. It also moves the
    /// first four roamers of region 0's castle to fixed points, so that castle must have at least
    /// four roamers or the indexing throws.
    /// </summary>
    public static void TutorialComplete()
    {
        comboInfo.healing = 1;
        playerInfo.GetArmy().soldierAmount = 50;
        state = State.TutorialComplete;
        List<Overmap_Roamer> roamerList = Overmap.regionList[0].GetCastle().roamerList;
        roamerList[0].position = new Vector2(790, 145);
        // Setting the roam position to the new position keeps each roamer around its new spot
        // instead of its previous one.
        roamerList[0].SetRoamPosition(roamerList[0].position);
        roamerList[1].position = new Vector2(875, 137);
        roamerList[1].SetRoamPosition(roamerList[1].position);
        roamerList[2].position = new Vector2(840, 100);
        roamerList[2].SetRoamPosition(roamerList[2].position);
        roamerList[3].position = new Vector2(815, 180);
        roamerList[3].SetRoamPosition(roamerList[3].position);
    }

    /// <summary>
    /// Rebuilds the skin and hair palettes from fixed RGBA values in the 0 to 255 range, converted
    /// by MyUtils.GetColor255. Init and Load both call it, and the array lengths are what
    /// GetMaxSkinColorCount and GetMaxHairColorCount report.
    /// </summary>
    public static void InitConstantArrays() {
        skinColorArray = new Color[]{
            MyUtils.GetColor255(255f, 233f, 198f, 255f),
            MyUtils.GetColor255(255f, 216f, 160f, 255f),
            MyUtils.GetColor255(216f, 193f, 159f, 255f),
            MyUtils.GetColor255(216f, 172f, 108f, 255f),
            MyUtils.GetColor255(216f, 151f, 116f, 255f),
            MyUtils.GetColor255(209f, 146f, 95f, 255f),
            MyUtils.GetColor255(191f, 135f, 89f, 255f),
            MyUtils.GetColor255(134f, 100f, 76f, 255f),
            MyUtils.GetColor255(61f, 45f, 34f, 255f)
        };
        hairColorArray = new Color[]{
            MyUtils.GetColor255(80f, 61f, 48f, 255f),
            MyUtils.GetColor255(212f, 182f, 12f, 255f),
            MyUtils.GetColor255(91f, 70f, 54f, 255f),
            MyUtils.GetColor255(0f, 0f, 0f, 255f),
            MyUtils.GetColor255(91f, 91f, 91f, 255f),
            MyUtils.GetColor255(188f, 188f, 188f, 255f),
            MyUtils.GetColor255(86f, 67f, 54f, 255f)
        }; 
    }

    /// <summary>
    /// Stats are updated around the change: GoldGained adds the amount, and MostGoldAtOnce is
    /// compared with the new total after the addition. Example: with 40 gold, AddGold(25) records
    /// 25 gained and offers 65 as the peak. Listeners of GameState_GoldChanged run last and see the
    /// updated value.
    /// </summary>
    public static void AddGold(int amount)
    {
        GameState_Stats.AddStats(GameState_Stats.Type.GoldGained, amount);
        gold += amount;
        GameState_Stats.ReplaceStatsIfBetter(GameState_Stats.Type.MostGoldAtOnce, gold);
        Event_Speaker.Broadcast(Event_Trigger.GameState_GoldChanged);
    }

    /// <summary>
    /// Subtracts without checking the balance, so callers test CanAfford first; a larger amount
    /// leaves gold negative. GoldSpent records the amount asked for.
    /// </summary>
    public static void RemoveGold(int amount)
    {
        GameState_Stats.AddStats(GameState_Stats.Type.GoldSpent, amount);
        gold -= amount;
        Event_Speaker.Broadcast(Event_Trigger.GameState_GoldChanged);
    }

    public static int GetGold()
    {
        return gold;
    }

    public static bool CanAfford(int goldCost)
    {
        // The test is inclusive: with 50 gold, a cost of 50 is affordable.
        return gold >= goldCost;
    }

    public static Color GetSkinColor(int skinColorIndex)
    {
        // There is no bounds check: valid indices run from 0 to GetMaxSkinColorCount() - 1, and
        // the array exists only after Init or Load.
        return skinColorArray[skinColorIndex];
    }

    public static int GetMaxSkinColorCount()
    {
        return skinColorArray.Length;
    }

    public static Color GetHairColor(int hairColorIndex)
    {
        // Same rule as GetSkinColor, with GetMaxHairColorCount() as the bound.
        return hairColorArray[hairColorIndex];
    }

    public static int GetMaxHairColorCount()
    {
        return hairColorArray.Length;
    }

    /// <summary>
    /// Builds twelve fields in a fixed order that Load reads back by index. Nested objects use
    /// their own separators (#OVERMAPUPGRADES#, #PLAYERINFO#, #SQUADINFOLIST#, #COMBOINFO#), so
    /// splitting on #GAMESTATE# leaves them whole. New fields must go at the end with a default in
    /// Load, as fields 6 to 11 do. Session counters are not included.
    /// </summary>
    public static string Save()
    {
        string[] save = new string[12] {
        gold +"",
        overmapUpgrades.Save(),
        playerInfo.Save(),
        MyUtils.Save_List(playerSquadList, SquadInfo.Save_Static, "#SQUADINFOLIST#"),
        comboInfo.Save(),
        state + "",
        b_HasShownTutorial_Reinforcements ? "1" : "0",
        MyUtils.Save_Float(overmapTimer, 1000f),
        b_HasShown_OvermapBuildings ? "1" : "0",
        b_NinjaEventAlreadySpawned ? "1" : "0",
        b_HasShown_MainCastleTaken ? "1" : "0",
        activeGameMode + ""
        };
        return string.Join("#GAMESTATE#", save);
    }

    /// <summary>
    /// Restores a saved game into the statics, and does nothing if isInit is already set, so
    /// ResetInit must come first. Fields 0 to 5 must be present and well formed, since int.Parse
    /// throws otherwise. When a shorter save lacks fields 6 to 11, StringArrPushIfIndex supplies a
    /// default for each, and the game mode defaults to Campaign.
    /// </summary>
    public static void Load(string save)
    {
        if(isInit) return;
        string[] arr = MyUtils.SplitString(save, "#GAMESTATE#");

        isInit = true;
        // The palettes are not saved, so they are rebuilt here just as Init does.
        InitConstantArrays();
        // Save writes gold first as a plain integer, so int.Parse reads it back directly.
        gold = int.Parse(arr[0]);
        overmapUpgrades = OvermapUpgrades.Load(arr[1]);
        playerInfo = PlayerInfo.Load(arr[2]);
        // SquadInfo.Load parses each squad entry, including any colour adjustment it applies for
        // listed previous save versions.
        playerSquadList = MyUtils.Load_List(arr[3], SquadInfo.Load, "#SQUADINFOLIST#");
        comboInfo = ComboInfo.Load(arr[4]);
        // State is stored by name, so parsing depends on the enum member names and not on their
        // numeric order.
        state = MyUtils.GetEnumFromString<State>(arr[5]);
        MyUtils.StringArrPushIfIndex(6, ref arr, "0");
        b_HasShownTutorial_Reinforcements = arr[6] == "1";
        MyUtils.StringArrPushIfIndex(7, ref arr, "0");
        overmapTimer = MyUtils.Load_Float(arr[7], 1000f);
        MyUtils.StringArrPushIfIndex(8, ref arr, "0");
        b_HasShown_OvermapBuildings = arr[8] == "1";
        MyUtils.StringArrPushIfIndex(9, ref arr, "0");
        b_NinjaEventAlreadySpawned = arr[9] == "1";
        MyUtils.StringArrPushIfIndex(10, ref arr, "0");
        b_HasShown_MainCastleTaken = arr[10] == "1";
        MyUtils.StringArrPushIfIndex(11, ref arr, GameMode.Campaign + "");
        activeGameMode = MyUtils.GetEnumFromString<GameMode>(arr[11]);
    }

    /// <summary>
    /// Stored in saves by name, so renaming a member changes what Load must parse. Adding members
    /// does not shift existing saves.
    /// </summary>
    public enum GameMode
    {
        Campaign,
        NewGamePlus,
        Multiplayer_Lobby,
        Multiplayer_Defense,
    }

    /// <summary>
    /// Saved by name at index 5 of the save string. The steps run roughly in declaration order
    /// through OvermapScene_Loaded, GameScene_Loaded and Event_Callback, and
    /// Multiplayer_Lobby_Waiting sits outside that chain.
    /// </summary>
    private enum State
    { 
        None,               // <- Tutorial Battle
        TutorialComplete,   // <- Tutorial Battle Complete
        WaitingForVillage,  // -> Village Battle
        Waiting,            // <- Village Battle Complete
        TeachGrabReinforcements, // <- Teach player how to collect reinforcements
        WaitingToCaptureFirstCastle, //When player is waiting for tutorial explaining about castle
        WaitingForFirstRecruitedKnight, //With first recruited knight comes a new state
        SelectKnightToOrder, //Explain about InfoPanel with heroes list
        Multiplayer_Lobby_Waiting,
    }

    /// <summary>
    /// Nine purchasable overmap upgrades, each an integer level. For each one, a Get method maps
    /// the level through a lookup table, CanUpgrade caps it, Upgrade raises it for free,
    /// GetUpgradeCost prices the next step, and TryUpgrade checks, pays from
    /// GameState.playerInfo.upgradePoints and increments. Out-of-range levels fall to each table's
    /// default label, which shares the level 0 value.
    /// </summary>
    public class OvermapUpgrades
    {
        public int speedLevel;
        public int scavengingLevel;
        public int maxArmyLevel;
        public int squadsLevel;
        public int minionLevel;
        public int shielderLevel;
        public int arrowLevel;
        public int buildingSpeedLevel;
        public int maxFriendlyKnightsLevel;

        public OvermapUpgrades() {
            speedLevel = 0;
            scavengingLevel = 0;
            maxArmyLevel = 0;
            squadsLevel = 0;
            minionLevel = 0;
            shielderLevel = 0;
            arrowLevel = 0;
            buildingSpeedLevel = 0;
            maxFriendlyKnightsLevel = 0;
        }

        /// <summary>
        /// Fields 0 to 3 are required, and fields 4 to 8 default to "0" for saves written with
        /// fewer upgrades. The index order must match Save.
        /// </summary>
        public OvermapUpgrades(string save) {
            string[] info =  MyUtils.SplitString(save, "#OVERMAPUPGRADES#");
            speedLevel = int.Parse(info[0]);
            scavengingLevel = int.Parse(info[1]);
            maxArmyLevel = int.Parse(info[2]);
            squadsLevel = int.Parse(info[3]);
            MyUtils.StringArrPushIfIndex(4, ref info, "0");
            minionLevel = int.Parse(info[4]);
            MyUtils.StringArrPushIfIndex(5, ref info, "0");
            shielderLevel = int.Parse(info[5]);
            MyUtils.StringArrPushIfIndex(6, ref info, "0");
            arrowLevel = int.Parse(info[6]);
            MyUtils.StringArrPushIfIndex(7, ref info, "0");
            buildingSpeedLevel = int.Parse(info[7]);
            MyUtils.StringArrPushIfIndex(8, ref info, "0");
            maxFriendlyKnightsLevel = int.Parse(info[8]);
        }

        /// <summary>
        /// Most fields are set straight to their CanUpgrade caps. Squads go through UpgradeSquads
        /// three times so that playerSquadList gains its extra squads; starting from squadsLevel 0
        /// this ends at level 3 with four squads.
        /// </summary>
        public void SetupMaxLevel()
        {
            speedLevel = 3;
            scavengingLevel = 3;
            maxArmyLevel = 4;
            minionLevel = 4;
            shielderLevel = 4;
            arrowLevel = 4;
            buildingSpeedLevel = 3;
            maxFriendlyKnightsLevel = 4;
            UpgradeSquads(); UpgradeSquads(); UpgradeSquads();
        }

        #region GetLevels
        public int GetMinionLevel()
        {
            return GetMinionLevel(minionLevel);
        }

       /// <summary>
       /// default is stacked with case 0, so any level outside 0 to 4 returns 0. Levels 0 to 4 map
       /// to 0, 1, 3, 7 and 10, and GetShielderLevel and GetArrowLevel use the same table.
       /// </summary>
       public int GetMinionLevel(int level)
        {
            switch (level)
            {
                default:
                case 0:
                    return 0;
                case 1:
                    return 1;
                case 2:
                    return 3;
                case 3:
                    return 7;
                case 4:
                    return 10;
            }
        }

        public int GetShielderLevel()
        {
            return GetShielderLevel(shielderLevel);
        }

        /// <summary>
        /// Same mapping as the minion table: 0, 1, 3, 7, 10, and 0 for anything else.
        /// </summary>
        public int GetShielderLevel(int level)
        {
            switch (level)
            {
                default:
                case 0:
                    return 0;
                case 1:
                    return 1;
                case 2:
                    return 3;
                case 3:
                    return 7;
                case 4:
                    return 10;
            }
        }

        public int GetArrowLevel()
        {
            return GetArrowLevel(arrowLevel);
        }

        /// <summary>
        /// Same mapping again: 0, 1, 3, 7, 10, and 0 for anything else.
        /// </summary>
        public int GetArrowLevel(int level)
        {
            switch (level)
            {
                default:
                case 0:
                    return 0;
                case 1:
                    return 1;
                case 2:
                    return 3;
                case 3:
                    return 7;
                case 4:
                    return 10;
            }
        }

        public float GetSpeed()
        {
            return GetSpeed(speedLevel);
        }

        /// <summary>
        /// 30, 35, 40 and 45 for levels 0 to 3. The cap of 3 in CanUpgradeSpeed keeps the level
        /// inside the table.
        /// </summary>
        public float GetSpeed(int level)
        {
            switch (level)
            {
                default:
                case 0:
                    return 30f;
                case 1:
                    return 35f;
                case 2:
                    return 40f;
                case 3:
                    return 45f;
            }
        }

        public float GetScavenging()
        {
            return GetScavenging(scavengingLevel);
        }


        /// <summary>
        /// Starts at 0.7 and rises by 0.2 per level to 1.3 at level 3. Out-of-range levels give
        /// 0.7.
        /// </summary>
        public float GetScavenging(int level)
        {
            switch (level)
            {
                default:
                case 0:
                    return 0.7f;
                case 1:
                    return 0.9f;
                case 2:
                    return 1.1f;
                case 3:
                    return 1.3f;
            }
        }

        public int GetMaxArmy()
        {
            return GetMaxArmy(maxArmyLevel);
        }

        /// <summary>
        /// Army cap for levels 0 to 4: 50, 80, 120, 160 and 200. PlayerInfo.GetSoldierAmountMax and
        /// GetAmountOfSoldiersPlayerCanRecruit read it.
        /// </summary>
        public int GetMaxArmy(int level)
        {
            switch (level)
            {
                default:
                case 0:
                    return 50;
                case 1:
                    return 80;
                case 2:
                    return 120;
                case 3:
                    return 160;
                case 4:
                    return 200;
            }
        }

        public float GetBuildingSpeed()
        {
            return GetBuildingSpeed(buildingSpeedLevel);
        }

        /// <summary>
        /// Multiplier of 1, 1.3, 1.6 and 2 for levels 0 to 3.
        /// </summary>
        public float GetBuildingSpeed(int level)
        {
            switch (level)
            {
                default:
                case 0:
                    return 1f;
                case 1:
                    return 1.3f;
                case 2:
                    return 1.6f;
                case 3:
                    return 2f;
            }
        }

        public int GetMaxFriendlyKnights()
        {
            return GetMaxFriendlyKnights(maxFriendlyKnightsLevel);
        }

        /// <summary>
        /// Cap of 2, 4, 8, 11 and 15 friendly knights for levels 0 to 4, read by
        /// GameState.PlayerHasSpaceToRecruitFriendlyKnight.
        /// </summary>
        public int GetMaxFriendlyKnights(int level)
        {
            switch(level)
            {
                default:
                case 0:
                    return 2;
                case 1:
                    return 4;
                case 2:
                    return 8;
                case 3:
                    return 11;
                case 4:
                    return 15;
            }
        }

        /// <summary>
        /// Squad count is squadsLevel + 1, from 1 to 4. It equals playerSquadList.Count when squads
        /// have only been added through UpgradeSquads from the single starting squad.
        /// </summary>
        public int GetSquads()
        {
            switch(squadsLevel)
            {
                default:
                case 0:
                    return 1;
                case 1:
                    return 2;
                case 2:
                    return 3;
                case 3:
                    return 4;
            }
        }
        #endregion

        #region CanUpgrade
        public bool CanUpgradeMinionLevel()
        {
            // Each cap equals the highest level its table lists: 4 for minion, shielder, arrow,
            // max army and max knights, and 3 for speed, scavenging, squads and building speed.
            return minionLevel < 4;
        }

        public bool CanUpgradeShielderLevel()
        {
            return shielderLevel < 4;
        }

        public bool CanUpgradeArrowLevel()
        {
            return arrowLevel < 4;
        }

        public bool CanUpgradeSpeed()
        {
            return speedLevel < 3;
        }

        public bool CanUpgradeScavenging()
        {
            return scavengingLevel < 3;
        }

        public bool CanUpgradeMaxArmy()
        {
            return maxArmyLevel < 4;
        }

        public bool CanUpgradeSquads()
        {
            return squadsLevel < 3;
        }

        public bool CanUpgradeBuildingSpeed()
        {
            return buildingSpeedLevel < 3;
        }

        public bool CanUpgradeMaxFriendlyKnights()
        {
            return maxFriendlyKnightsLevel < 4; 
        }
        #endregion

        #region Upgrade
        public void UpgradeMinionLevel()
        {
            // These increments are free. TryUpgrade* is the path that charges upgrade points, and
            // PlayerInfo.AddExperience calls UpgradeSquads directly at certain levels without
            // payment.
            if (CanUpgradeMinionLevel()) minionLevel++;
        }

        public void UpgradeShielderLevel()
        {
            if (CanUpgradeShielderLevel()) shielderLevel++;
        }

        public void UpgradeArrowLevel()
        {
            if (CanUpgradeArrowLevel()) arrowLevel++;
        }

        public void UpgradeSpeed()
        {
            if (CanUpgradeSpeed()) speedLevel++;
        }

        public void UpgradeScavenging()
        {
            if (CanUpgradeScavenging()) scavengingLevel++;
        }

        public void UpgradeMaxArmy()
        {
            if (CanUpgradeMaxArmy()) maxArmyLevel++;
        }

        public void UpgradeBuildingSpeed()
        {
            if (CanUpgradeBuildingSpeed()) buildingSpeedLevel++;
        }

        public void UpgradeMaxFriendlyKnights()
        {
            if (CanUpgradeMaxFriendlyKnights()) maxFriendlyKnightsLevel++;
        }

        /// <summary>
        /// Besides raising the level, appends one squad chosen by the list's current size: Y when
        /// there is one squad, A when there are two, B when there are three. Any other size adds
        /// nothing, so the list and squadsLevel stay in step only if they start in step. Example:
        /// in a fresh game, level 0 with [X] becomes level 1 with [X, Y].
        /// </summary>
        public void UpgradeSquads() { 
            if(CanUpgradeSquads())
            {
                squadsLevel++;
                switch(GameState.playerSquadList.Count)
                {
                    case 1:
                        GameState.playerSquadList.Add(new SquadInfo(Player.GamepadButton.Y, MyUtils.GetColor255(231f, 129f, 37f, 255f)));
                        break;
                    case 2:
                        GameState.playerSquadList.Add(new SquadInfo(Player.GamepadButton.A, MyUtils.GetColor255(133f, 193f, 55f, 255f)));
                        break;
                    case 3:
                        GameState.playerSquadList.Add(new SquadInfo(Player.GamepadButton.B, MyUtils.GetColor255(195f, 0f, 0f, 255f)));
                        break;
                }
            }
        }
        #endregion

        #region GetUpgradeLevel
        public int GetUpgradeLevelMinionLevel()
        {
            return minionLevel;
        }

        public int GetUpgradeLevelShielderLevel()
        {
            return shielderLevel;
        }

        public int GetUpgradeLevelArrowLevel()
        {
            return arrowLevel;
        }

        public int GetUpgradeLevelSpeed()
        {
            return speedLevel;
        }

        public int GetUpgradeLevelScavenging()
        {
            return scavengingLevel;
        }

        public int GetUpgradeLevelMaxArmy()
        {
            return maxArmyLevel;
        }

        public int GetUpgradeLevelSquads()
        {
            return squadsLevel;
        }

        public int GetUpgradeLevelBuildingSpeed()
        {
            return buildingSpeedLevel;
        }

        public int GetUpgradeLevelMaxFriendlyKnights()
        {
            return maxFriendlyKnightsLevel;
        }
        #endregion

        #region GetUpgradeCost
        /// <summary>
        /// The next step costs the current level plus one: 1, 2, 3, 4. At the cap the default
        /// returns 1, but CanUpgrade already blocks the purchase. Going from level 0 to 4 costs
        /// 1+2+3+4 = 10 points, and the three-level upgrades below total 6.
        /// </summary>
        public int GetUpgradeCostMinionLevel()
        {
            switch(minionLevel)
            {
                default:
                case 0:
                    return 1;
                case 1:
                    return 2;
                case 2:
                    return 3;
                case 3:
                    return 4;
            }
        }

        public int GetUpgradeCostShielderLevel()
        {
            switch (shielderLevel)
            {
                default:
                case 0:
                    return 1;
                case 1:
                    return 2;
                case 2:
                    return 3;
                case 3:
                    return 4;
            }
        }

        public int GetUpgradeCostArrowLevel()
        {
            switch (arrowLevel)
            {
                default:
                case 0:
                    return 1;
                case 1:
                    return 2;
                case 2:
                    return 3;
                case 3:
                    return 4;
            }
        }

        /// <summary>
        /// Three-step table: 1, 2 and 3 for levels 0 to 2.
        /// </summary>
        public int GetUpgradeCostSpeed()
        {
            switch(speedLevel)
            {
                default:
                case 0:
                    return 1;
                case 1:
                    return 2;
                case 2:
                    return 3;
            }
        }

        public int GetUpgradeCostScavenging()
        {
            switch (scavengingLevel)
            {
                default:
                case 0:
                    return 1;
                case 1:
                    return 2;
                case 2:
                    return 3;
            }
        }

        public int GetUpgradeCostMaxArmy()
        {
            switch (maxArmyLevel)
            {
                default:
                case 0:
                    return 1;
                case 1:
                    return 2;
                case 2:
                    return 3;
                case 3:
                    return 4;
            }
        }

        public int GetUpgradeCostBuildingSpeed()
        {
            switch (buildingSpeedLevel)
            {
                default:
                case 0:
                    return 1;
                case 1:
                    return 2;
                case 2:
                    return 3;
            }
        }

        public int GetUpgradeCostMaxFriendlyKnights()
        {
            switch (maxFriendlyKnightsLevel)
            {
                default:
                case 0:
                    return 1;
                case 1:
                    return 2;
                case 2:
                    return 3;
                case 3:
                    return 4;
            }
        }

        public int GetUpgradeCostSquads()
        {
            switch (squadsLevel)
            {
                default:
                case 0:
                    return 1;
                case 1:
                    return 2;
                case 2:
                    return 3;
            }
        }
        #endregion

        #region TryUpgrade
        /// <summary>
        /// The cost is read before Upgrade raises the level, so the price paid is for the step
        /// being bought. Example: minionLevel 2 with 5 points costs 3, leaving 2 points and level
        /// 3. Returns false with nothing changed when capped or short of points.
        /// </summary>
        public bool TryUpgradeMinionLevel()
        {
            if (CanUpgradeMinionLevel() && GameState.playerInfo.upgradePoints >= GetUpgradeCostMinionLevel())
            {
                GameState.playerInfo.upgradePoints -= GetUpgradeCostMinionLevel();
                UpgradeMinionLevel();
                return true;
            }
            return false;
        }

        public bool TryUpgradeShielderLevel()
        {
            if (CanUpgradeShielderLevel() && GameState.playerInfo.upgradePoints >= GetUpgradeCostShielderLevel())
            {
                GameState.playerInfo.upgradePoints -= GetUpgradeCostShielderLevel();
                UpgradeShielderLevel();
                return true;
            }
            return false;
        }

        public bool TryUpgradeArrowLevel()
        {
            if (CanUpgradeArrowLevel() && GameState.playerInfo.upgradePoints >= GetUpgradeCostArrowLevel())
            {
                GameState.playerInfo.upgradePoints -= GetUpgradeCostArrowLevel();
                UpgradeArrowLevel();
                return true;
            }
            return false;
        }

        public bool TryUpgradeSpeed()
        {
            if (CanUpgradeSpeed() && GameState.playerInfo.upgradePoints >= GetUpgradeCostSpeed())
            {
                GameState.playerInfo.upgradePoints -= GetUpgradeCostSpeed();
                UpgradeSpeed();
                return true;
            }
            return false;
        }

        public bool TryUpgradeScavenging()
        {
            if (CanUpgradeScavenging() && GameState.playerInfo.upgradePoints >= GetUpgradeCostScavenging())
            {
                GameState.playerInfo.upgradePoints -= GetUpgradeCostScavenging();
                UpgradeScavenging();
                return true;
            }
            return false;
        }

        public bool TryUpgradeMaxArmy()
        {
            if (CanUpgradeMaxArmy() && GameState.playerInfo.upgradePoints >= GetUpgradeCostMaxArmy())
            {
                GameState.playerInfo.upgradePoints -= GetUpgradeCostMaxArmy();
                UpgradeMaxArmy();
                return true;
            }
            return false;
        }

        public bool TryUpgradeBuildingSpeed()
        {
            if (CanUpgradeBuildingSpeed() && GameState.playerInfo.upgradePoints >= GetUpgradeCostBuildingSpeed())
            {
                GameState.playerInfo.upgradePoints -= GetUpgradeCostBuildingSpeed();
                UpgradeBuildingSpeed();
                return true;
            }
            return false;
        }


        public bool TryUpgradeMaxFriendlyKnights()
        {
            if (CanUpgradeMaxFriendlyKnights() && GameState.playerInfo.upgradePoints >= GetUpgradeCostMaxFriendlyKnights())
            {
                GameState.playerInfo.upgradePoints -= GetUpgradeCostMaxFriendlyKnights();
                UpgradeMaxFriendlyKnights();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same pattern; a squad purchase also appends a squad through UpgradeSquads.
        /// </summary>
        public bool TryUpgradeSquads()
        {
            if(CanUpgradeSquads() && GameState.playerInfo.upgradePoints >= GetUpgradeCostSquads())
            {
                GameState.playerInfo.upgradePoints -= GetUpgradeCostSquads();
                UpgradeSquads();
                return true;
            }
            return false;
        }
        #endregion

        /// <summary>
        /// Writes the nine levels in the order the load constructor reads them. Minion, shielder,
        /// arrow, building speed and max knights come after squads, in the optional part of the
        /// layout.
        /// </summary>
        public string Save()
        {
            string[] save = new string[9] {
            speedLevel + "",
            scavengingLevel + "",
            maxArmyLevel + "",
            squadsLevel + "",
            minionLevel + "",
            shielderLevel + "",
            arrowLevel + "",
            buildingSpeedLevel + "",
            maxFriendlyKnightsLevel + ""
            };
            return string.Join("#OVERMAPUPGRADES#", save);
        }

        public static OvermapUpgrades Load(string save)
        {
            return new OvermapUpgrades(save);
        }
    }


    /// <summary>
    /// Player progression and appearance. Experience is counted within the current level against
    /// experiencePerLevel[level], and level is 0-based and shown one higher. Level-ups grant combo
    /// and upgrade points and some fixed rewards. The upgrade tables follow the same Get /
    /// CanUpgrade / Upgrade / cost / TryUpgrade pattern as OvermapUpgrades, paid from this object's
    /// own upgradePoints, and as IArmyHolder it reports a player-owned army.
    /// </summary>
    public class PlayerInfo : IArmyHolder
    {
        public int upgradeLevelMovementSpeed;
        public int upgradeLevelHealth;
        public int upgradeLevelDashRecharge;
        public int upgradeLevelSpecialsCounterMax;
        public int upgradeLevelSpecialsBarsMax;
        public int upgradeLevelPassiveCombo;
        public int upgradeLevelStartingCombo;

        public int experience;
        public int level;
        public int upgradePoints;
        public string playerName;
        /// <summary>
        /// Restored after loading through SaveLoad.LinkReferences, using the hero's index in
        /// Overmap.heroList that Save writes.
        /// </summary>
        public Overmap_Hero overmapHero;
		public Army army;
		public ISkeleton skeleton;

        /// <summary>
        /// Experience needed to leave each level index. The last index is the maximum level, where
        /// experience is pinned to the last entry; the reachLevel150 achievement fires at index
        /// 149.
        /// </summary>
        private int[] experiencePerLevel = new int[] {
            20, 20, 30, 40, 50, 50, 50, 50, 60, 60, 70, 70, 80, 80, 90, 90,
            100, 100, 100, 100, 100, 100, 100, 100, 100, 100,
            100, 100, 100, 100, 100, 100, 100, 100, 100, 100,
            100, 100, 100, 100, 100, 100, 100, 100, 100, 100,
            100, 100, 100, 100, 100, 100, 100, 100, 100, 100,
            100, 100, 100, 100, 100, 100, 100, 100, 100, 100,
            100, 100, 100, 100, 100, 100, 100, 100, 100, 100,
            100, 100, 100, 100, 100, 100, 100, 100, 100, 100,
            100, 100, 100, 100, 100, 100, 100, 100, 100, 100,
            100, 100, 100, 100, 100, 100, 100, 100, 100, 100,
            100, 100, 100, 100, 100, 100, 100, 100, 100, 100,
            100, 100, 100, 100, 100, 100, 100, 100, 100, 100,
            100, 100, 100, 100, 100, 100, 100, 100, 100, 100,
            100, 100, 100, 100, 100, 100, 100, 100, 100, 100,
            100, 100, 100, 100 };

		public PlayerInfo() {
			// The third argument is the army's soldier count, and the load constructor passes the
			// saved army.soldierAmount in the same place. The player's skeleton is forced to keep
			// a full-resolution overmap sheet.
			army = new Army(this, Army.Type.Hero, 1);
			skeleton = new Skeleton(false, false);
			skeleton.SetForceHighQualityOvermapSpritesheet(true);
		}
		/// <summary>
		/// Reads fields by the indices Save writes. Field 11 holds the overmap hero's list index,
		/// and the lookup is wrapped in a delegate added to SaveLoad.LinkReferences, so it runs
		/// when SaveLoad invokes that delegate and not during parsing. Fields 12 and 13 default to
		/// "0" for shorter saves.
		/// </summary>
		public PlayerInfo(string save) {
			string[] content = MyUtils.SplitString(save, "#PLAYERINFO#");
			upgradeLevelMovementSpeed = int.Parse(content[0]);
			upgradeLevelHealth = int.Parse(content[1]);
			upgradeLevelDashRecharge = int.Parse(content[2]);
			upgradeLevelSpecialsCounterMax = int.Parse(content[3]);
			upgradeLevelSpecialsBarsMax = int.Parse(content[4]);
			experience = int.Parse(content[5]);
			level = int.Parse(content[6]);
			upgradePoints = int.Parse(content[7]);
			playerName = content[8];
			skeleton = Skeleton.LoadSkeleton(content[9]);
            skeleton.SetForceHighQualityOvermapSpritesheet(true);
			army = new Army(this, Army.Type.Hero, int.Parse(content[10]));
            MyUtils.StringArrPushIfIndex(12, ref content, "0");
            upgradeLevelPassiveCombo = int.Parse(content[12]);
            MyUtils.StringArrPushIfIndex(13, ref content, "0");
            upgradeLevelStartingCombo = int.Parse(content[13]);

			SaveLoad.LinkReferences += delegate ()
			{
                overmapHero = MyUtils.Load_Index(Overmap.heroList, content[11]);
			};
        }

        /// <summary>
        /// Delegates to the skeleton, which builds the sheet on first request.
        /// </summary>
        public Texture2D GetSkeletonSpriteSheet()
        {
            return skeleton.GetSkeletonSpriteSheet();
        }

        public Texture2D GetSkeletonSpriteSheetOvermap()
        {
            return skeleton.GetSkeletonSpriteSheetOvermap();
        }

        /// <summary>
        /// Puts the player at the top of the table with a full bar and every upgrade at its cap,
        /// spending nothing. The NewGamePlus setup in GameState.Init uses it.
        /// </summary>
        public void SetupMaxLevel()
        {
            level = experiencePerLevel.Length-1;
            experience = GetLastLevelExperience();
            upgradePoints = 0;
            
            upgradeLevelMovementSpeed = 3;
            upgradeLevelHealth = 3;
            upgradeLevelDashRecharge = 3;
            upgradeLevelSpecialsCounterMax = 3;
            upgradeLevelSpecialsBarsMax = 3;
            upgradeLevelPassiveCombo = 4;
            upgradeLevelStartingCombo = 4;
        }

        private bool IsMaxLevel()
        {
            // True from the last table index upward. The overload below does the same test for a
            // level passed in.
            return level >= experiencePerLevel.Length -1;
        }

        public bool IsMaxLevel(int level)
        {
            return level >= experiencePerLevel.Length - 1;
        }

        private int GetLastLevelExperience()
        {
            return experiencePerLevel[experiencePerLevel.Length-1];
        }

        public string GetLevelString()
        {
            // Converts the 0-based index to the shown level: index 0 prints "1".
            return "" +(level+1);
        }

        public float GetExperienceBarSize()
        {
            // Fraction of the current level filled. Example: index 2 needs 30, so 15 experience
            // gives 0.5. At max level experience is pinned to the last entry, which gives 1.
            return experience * 1f / experiencePerLevel[level];
        }

        public int GetExperienceMax(int level)
        {
            // Indices past the table are clamped to the last entry instead of throwing.
            if (level >= experiencePerLevel.Length) return GetLastLevelExperience();
            return experiencePerLevel[level];
        }

        public int GetTotalExperienceToNextLevel()
        {
            // Amount needed for the current level. Like GetExperienceBarSize it indexes the table
            // directly, so level must stay inside it.
            return experiencePerLevel[level];
        }

        public int GetRemainingExperienceToNextLevel()
        {
            // Example: index 2 needs 30, so 12 experience leaves 18.
            return experiencePerLevel[level] - experience;
        }

        /// <summary>
        /// Friendly heroes first receive the amount scaled by the player's level, and the anim
        /// record is started. At max level experience is pinned and nothing else happens. Otherwise
        /// a bonus is added from level index 9 upward, and the loop carries overflow across as many
        /// level-ups as the total covers, granting the rewards for each new level.
        /// </summary>
        public void AddExperience(int amount, bool addBonus = true)
        {
            int heroExperienceAmount = amount;
            // Later thresholds overwrite earlier ones, so the highest one reached wins. Example:
            // at index 45 an amount of 10 gives friendly heroes round(10 * 1.6) = 16, and at index
            // 100 it gives 30.
            if (level >= 19) heroExperienceAmount = Mathf.RoundToInt(amount * 1.2f);
            if (level >= 29) heroExperienceAmount = Mathf.RoundToInt(amount * 1.4f);
            if (level >= 39) heroExperienceAmount = Mathf.RoundToInt(amount * 1.6f);
            if (level >= 59) heroExperienceAmount = Mathf.RoundToInt(amount * 1.7f);
            if (level >= 79) heroExperienceAmount = Mathf.RoundToInt(amount * 2f);
            if (level >= 99) heroExperienceAmount = Mathf.RoundToInt(amount * 3f);
            Hero_Info.AddExperienceToFriendlyHeroes(heroExperienceAmount);

            MapResults.ExperienceAnim experienceAnim = new MapResults.ExperienceAnim();
            // The anim object is published before it is filled, so MapResults sees the start
            // values and every level-up recorded below.
            MapResults.experienceAnim = experienceAnim;

            experienceAnim.startLevelExp = experience;
            experienceAnim.startLevel = level;
            experienceAnim.lastLevel = level;
            
            // Friendly heroes have already received their share above, so they gain experience
            // even when the player is at max level.
            if (IsMaxLevel())
            {
                experience = GetLastLevelExperience();
                return;
            }

            int bonus = 0;
            // The bonus is based on the unscaled amount, not on the heroes' scaled amount.
            if (level >= 9 && addBonus) bonus = CalculateBonusExperience(amount);

            Debug.Log("Experience: " + amount + " + " + bonus + "; Level: " + level);

            experience += amount + bonus;
            // Overflow carries into the next level. Example: at index 0 (20 needed) with 5
            // experience, gaining 40 gives 45. That becomes index 1 with 25, then index 2 with 5,
            // since index 1 needs 20.
            while (experience >= experiencePerLevel[level])
            {
                experience -= experiencePerLevel[level];
                level++;
                // Achievement checks use 0-based indices, so index 19 is the level shown as 20.
                if (level == 19)  Steamworks_Stats.TryAchievement("reachLevel20");
                if (level == 49) Steamworks_Stats.TryAchievement("reachLevel50");
                if (level == 149) Steamworks_Stats.TryAchievement("reachLevel150");

                bool[] doubleComboPointLevels = new bool[150];
                int[] auxDCPL = new int[] { 100, 110, 120, 130, 138, 140, 142, 144, 146, 148 };
                foreach (int i in auxDCPL) doubleComboPointLevels[i] = true;

                // A combo point is granted on each even level index that is not listed in
                // doubleComboPointLevels. Example: index 12 gives a combo point, index 100 does
                // not.
                if (level % 2 == 0 && !doubleComboPointLevels[level])
                {
                    GameState.comboInfo.comboPoints++;
                    experienceAnim.comboPoints++;
                }

                bool[] doubleUpgradePointLevels = new bool[150];
                int[] auxDUPL = new int[] { 10, 20, 30, 40, 50, 60, 70, 80, 90, 100, 110, 120, 130, 140, 14, 24, 54, 64, 84, 94, 104, 114, 124, 134, 144, 102, 82, 92, 58, 68, 34, 38, 74 };
                foreach (int i in auxDUPL) doubleUpgradePointLevels[i] = true;

                // An upgrade point is granted on odd indices and on indices in either list.
                // Traced: index 3 gives only an upgrade point, index 12 only a combo point,
                // indices 10 and 14 give both, and index 100 gives only an upgrade point.
                if (level % 2 != 0 || doubleComboPointLevels[level] || doubleUpgradePointLevels[level])
                {
                    upgradePoints++;
                    experienceAnim.upgradePoints++;
                }

                // Specials bars rise at indices 4, 12 and 19, so three increments from 0 reach the
                // four-bar top of GetSpecialsBarsMax.
                if (level == 4) {
                    upgradeLevelSpecialsBarsMax++;
                    experienceAnim.extraMessage += "+1 " + Localization.GetString(Localization.Key.SpecialsBar) + "\n";
                }
                if (level == 12) {
                    upgradeLevelSpecialsBarsMax++;
                    experienceAnim.extraMessage += "+1 " + Localization.GetString(Localization.Key.SpecialsBar) + "\n";
                }
                if (level == 19) {
                    upgradeLevelSpecialsBarsMax++;
                    experienceAnim.extraMessage += "+1 " + Localization.GetString(Localization.Key.SpecialsBar) + "\n";
                }
                // Squads rise at indices 8, 16 and 24 through UpgradeSquads without spending
                // points. If squads were already bought to the cap, the call does nothing but the
                // message is still added.
                if (level == 8)
                {
                    GameState.overmapUpgrades.UpgradeSquads();
                    experienceAnim.extraMessage += "+1 " + Localization.GetString(Localization.Key.Squad) + "\n";
                }
                if (level == 16)
                {
                    GameState.overmapUpgrades.UpgradeSquads();
                    experienceAnim.extraMessage += "+1 " + Localization.GetString(Localization.Key.Squad) + "\n";
                }
                if (level == 24)
                {
                    GameState.overmapUpgrades.UpgradeSquads();
                    experienceAnim.extraMessage += "+1 " + Localization.GetString(Localization.Key.Squad) + "\n";
                }

                // Updated after the rewards, so the anim's last level matches the level reached so
                // far.
                experienceAnim.lastLevel = level;

                // Stopping at the top of the table keeps experiencePerLevel[level] from being read
                // past its end, and leaves experience at the last entry.
                if (IsMaxLevel())
                {
                    experience = GetLastLevelExperience();
                    return;
                }
            }
        }

        public int CalculatePlayerExperience(int playerKills, int friendlyKills) 
        {
            // Friendly kills count half, rounded by Mathf.RoundToInt, which sends .5 to the even
            // neighbour. Example: 10 player kills and 5 friendly kills give 10 + round(2.5) = 12.
            // The returned value excludes the bonus that AddExperience adds.
            int experience = playerKills + Mathf.RoundToInt(friendlyKills*0.5f);
            AddExperience(experience);
            return experience;
        }

        public int CalculateBonusExperience(int experience)
        {
            // Grows linearly with the level index. Example: index 30 and 20 experience give
            // round(0.5 * 20) = 10.
            return Mathf.RoundToInt((level / 60f) * experience);
        }

        public Army GetArmy()
        {
            return army;
        }

        public int GetSoldierAmountMax()
        {
            // The player's army cap comes from the overmap max-army upgrade, not from a PlayerInfo
            // field.
            return GameState.overmapUpgrades.GetMaxArmy();
        }

        public float GetPassiveCombo()
        {
            return GetPassiveCombo(upgradeLevelPassiveCombo);
        }

        /// <summary>
        /// 0 at level 0, then 10, 8.5, 7 and 5 for levels 1 to 4, so once unlocked the value falls
        /// as the level rises.
        /// </summary>
        public float GetPassiveCombo(int level)
        {
            switch (level)
            {
                default:
                case 0:
                    return 0f;
                case 1:
                    return 10f;
                case 2:
                    return 8.5f;
                case 3:
                    return 7f;
                case 4:
                    return 5f;
            }
        }

        public int GetStartingCombo()
        {
            return GetStartingCombo(upgradeLevelStartingCombo);
        }

        /// <summary>
        /// Returns the level itself for 0 to 4; anything else gives 0.
        /// </summary>
        public int GetStartingCombo(int level)
        {
            switch (level)
            {
                default:
                case 0:
                    return 0;
                case 1:
                    return 1;
                case 2:
                    return 2;
                case 3:
                    return 3;
                case 4:
                    return 4;
            }
        }

        public int GetHealth()
        {
            return GetHealth(upgradeLevelHealth);
        }

        /// <summary>
        /// 100, 120, 135 and 150 for levels 0 to 3.
        /// </summary>
        public int GetHealth(int level)
        {
            switch (level)
            {
                default:
                case 0:
                    return 100;
                case 1:
                    return 120;
                case 2:
                    return 135;
                case 3:
                    return 150;
            }
        }

        public float GetCameraOrthographicSize()
        {
            // Keyed by the movement speed level, not by a separate upgrade: 100, 117, 135 and 150
            // for levels 0 to 3.
            switch (upgradeLevelMovementSpeed)
            {
                default:
                case 0:
                    return 100f;
                case 1:
                    return 117f;
                case 2:
                    return 135f;
                case 3:
                    return 150f;
            }
        }

        public float GetMovementSpeed()
        {
            return GetMovementSpeed(upgradeLevelMovementSpeed);
        }

        /// <summary>
        /// 54, 61, 66 and 73 for levels 0 to 3.
        /// </summary>
        public float GetMovementSpeed(int level)
        {
            switch (level)
            {
                default:
                case 0:
                    return 54f;
                case 1:
                    return 61f;
                case 2:
                    return 66f;
                case 3:
                    return 73;
            }
        }

        public float GetMovementSpeed_FootstepSoundPitch()
        {
            // Also keyed by the movement speed level; the pitch rises with it from 1.25 to 1.65.
            switch (upgradeLevelMovementSpeed)
            {
                default:
                case 0:
                   return 1.25f;
                case 1:
                    return 1.37f;
                case 2:
                    return 1.5f;
                case 3:
                    return 1.65f;
            }

        }

        public float GetDashRecharge()
        {
            return GetDashRecharge(upgradeLevelDashRecharge);
        }

        /// <summary>
        /// Falls from 1.8 to 0.8 over levels 0 to 3.
        /// </summary>
        public float GetDashRecharge(int level)
        {
            switch (level)
            {
                default:
                case 0:
                    return 1.8f;
                case 1:
                    return 1.5f;
                case 2:
                    return 1.15f;
                case 3:
                    return 0.8f;
            }
        }

        public int GetSpecialsCounterMax()
        {
            return GetSpecialsCounterMax(upgradeLevelSpecialsCounterMax);
        }

        /// <summary>
        /// Falls from 20 to 14 in steps of 2 over levels 0 to 3.
        /// </summary>
        public int GetSpecialsCounterMax(int level)
        {
            switch (level)
            {
                default:
                case 0:
                    return 20;
                case 1:
                    return 18;
                case 2:
                    return 16;
                case 3:
                    return 14;
            }
        }

        public int GetSpecialsBarsMax()
        {
            // The bar count is upgradeLevelSpecialsBarsMax + 1, up to 4 at level 3, and anything
            // higher falls to the default of 1. This level has no CanUpgrade or TryUpgrade method
            // here; AddExperience and the setup methods change it.
            switch (upgradeLevelSpecialsBarsMax)
            {
                default:
                case 0:
                    return 1;
                case 1:
                    return 2;
                case 2:
                    return 3;
                case 3:
                    return 4;
            }
        }

        #region CanUpgrade
        public bool CanUpgradePassiveCombo()
        {
            // Caps are 4 for passive and starting combo, and 3 for health, movement speed, dash
            // recharge and specials counter, matching each table's top level.
            return upgradeLevelPassiveCombo < 4;
        }

        public bool CanUpgradeStartingCombo()
        {
            return upgradeLevelStartingCombo < 4;
        }

        public bool CanUpgradeHealth()
        {
            return upgradeLevelHealth < 3;
        }

        public bool CanUpgradeMovementSpeed()
        {
            return upgradeLevelMovementSpeed < 3;
        }

        public bool CanUpgradeDashRecharge()
        {
            return upgradeLevelDashRecharge < 3;
        }

        public bool CanUpgradeSpecialsCounterMax()
        {
            return upgradeLevelSpecialsCounterMax < 3;
        }
        #endregion
        #region Upgrade
        public void UpgradePassiveCombo()
        {
            if (CanUpgradePassiveCombo()) upgradeLevelPassiveCombo++;
        }

        public void UpgradeStartingCombo()
        {
            if (CanUpgradeStartingCombo()) upgradeLevelStartingCombo++;
        }

        public void UpgradeHealth()
        {
            if (CanUpgradeHealth()) upgradeLevelHealth++;
        }

        public void UpgradeMovementSpeed() {
            if (CanUpgradeMovementSpeed()) upgradeLevelMovementSpeed++;
        }
            

        public void UpgradeDashRecharge() {
            if (CanUpgradeDashRecharge()) upgradeLevelDashRecharge++;
        }
            

        public void UpgradeSpecialsCounterMax()
        {
            if (CanUpgradeSpecialsCounterMax()) upgradeLevelSpecialsCounterMax++;
        }
        #endregion

        #region GetUpgradeLevel
        public int GetUpgradeLevelPassiveCombo()
        {
            return upgradeLevelPassiveCombo;
        }

        public int GetUpgradeLevelStartingCombo()
        {
            return upgradeLevelStartingCombo;
        }

        public int GetUpgradeLevelHealth()
        {
            return upgradeLevelHealth;
        }

        public int GetUpgradeLevelMovementSpeed()
        {
            return upgradeLevelMovementSpeed;
        }

        public int GetUpgradeLevelDashRecharge()
        {
            return upgradeLevelDashRecharge;
        }

        public int GetUpgradeLevelSpecialsCounterMax()
        {
            return upgradeLevelSpecialsCounterMax;
        }
        #endregion

        #region GetUpgradeCost
        #region GetLevel
        public int GetUpgradeCostPassiveCombo()
        {
            // The next step costs the current level plus one. At the cap the default returns 1,
            // but CanUpgrade already blocks the purchase.
            switch (upgradeLevelPassiveCombo)
            {
                default:
                case 0:
                    return 1;
                case 1:
                    return 2;
                case 2:
                    return 3;
                case 3:
                    return 4;
            }
        }

        public int GetUpgradeCostStartingCombo()
        {
            switch (upgradeLevelStartingCombo)
            {
                default:
                case 0:
                    return 1;
                case 1:
                    return 2;
                case 2:
                    return 3;
                case 3:
                    return 4;
            }
        }

        public int GetUpgradeCostMovementSpeed()
        {
            switch (upgradeLevelMovementSpeed)
            {
                default:
                case 0:
                    return 1;
                case 1:
                    return 2;
                case 2:
                    return 3;
            }
        }

        public int GetUpgradeCostHealth()
        {
            switch (upgradeLevelHealth)
            {
                default:
                case 0:
                    return 1;
                case 1:
                    return 2;
                case 2:
                    return 3;
            }
        }

        public int GetUpgradeCostDashRecharge()
        {
            switch (upgradeLevelDashRecharge)
            {
                default:
                case 0:
                    return 1;
                case 1:
                    return 2;
                case 2:
                    return 3;
            }
        }

        public int GetUpgradeCostSpecialsCounterMax()
        {
            switch (upgradeLevelSpecialsCounterMax)
            {
                default:
                case 0:
                    return 1;
                case 1:
                    return 2;
                case 2:
                    return 3;
            }
        }
        #endregion
        #endregion

        #region TryUpgrade
        public bool TryUpgradePassiveCombo()
        {
            // Same order as OvermapUpgrades.TryUpgrade*: check the cap and points, pay the current
            // step's cost, then raise the level. Points come from this object's upgradePoints.
            if (CanUpgradePassiveCombo() && upgradePoints >= GetUpgradeCostPassiveCombo())
            {
                upgradePoints -= GetUpgradeCostPassiveCombo();
                UpgradePassiveCombo();
                return true;
            }
            return false;
        }

        public bool TryUpgradeStartingCombo()
        {
            if (CanUpgradeStartingCombo() && upgradePoints >= GetUpgradeCostStartingCombo())
            {
                upgradePoints -= GetUpgradeCostStartingCombo();
                UpgradeStartingCombo();
                return true;
            }
            return false;
        }

        public bool TryUpgradeMovementSpeed()
        {
            if (CanUpgradeMovementSpeed() && upgradePoints >= GetUpgradeCostMovementSpeed())
            {
                upgradePoints -= GetUpgradeCostMovementSpeed();
                UpgradeMovementSpeed();
                return true;
            }
            return false;
        }

        public bool TryUpgradeHealth()
        {
            if (CanUpgradeHealth() && upgradePoints >= GetUpgradeCostHealth())
            {
                upgradePoints -= GetUpgradeCostHealth();
                UpgradeHealth();
                return true;
            }
            return false;
        }

        public bool TryUpgradeDashRecharge()
        {
            if (CanUpgradeDashRecharge() && upgradePoints >= GetUpgradeCostDashRecharge())
            {
                upgradePoints -= GetUpgradeCostDashRecharge();
                UpgradeDashRecharge();
                return true;
            }
            return false;
        }

        public bool TryUpgradeSpecialsCounterMax()
        {
            if (CanUpgradeSpecialsCounterMax() && upgradePoints >= GetUpgradeCostSpecialsCounterMax())
            {
                upgradePoints -= GetUpgradeCostSpecialsCounterMax();
                UpgradeSpecialsCounterMax();
                return true;
            }
            return false;
        }
        #endregion

        /// <summary>
        /// IArmyHolder members: the player's army returns false for IsEnemy, reports Vector3.zero
        /// as its position and returns true for IsPlayer.
        /// </summary>
        public bool IsEnemy()
        {
            return false;
        }

        public Vector3 GetPosition()
        {
            return Vector3.zero;
        }

        public bool IsPlayer()
        {
            return true;
        }

        public int GetAmountOfSoldiersPlayerCanRecruit()
        {
            // Free space under the cap, floored at 0. Example: cap 80 with 30 soldiers gives 50,
            // and with 95 soldiers it gives 0 instead of -15.
            int amountPlayerCanRecruit = GameState.overmapUpgrades.GetMaxArmy() - army.soldierAmount;
            if (amountPlayerCanRecruit > 0) return amountPlayerCanRecruit;
            return 0;
        }

        public int GetArmySoldierAmount()
        {
            return army.soldierAmount;
        }

        public string Save()
        {
            // Field order must match the load constructor. Index 10 is the soldier count and index
            // 11 the hero's list index from MyUtils.Save_Index. The two combo upgrade levels sit
            // last so that shorter saves can default them.
            string[] save = new string[] 
            {
                upgradeLevelMovementSpeed+"",
                upgradeLevelHealth+"",
                upgradeLevelDashRecharge+"",
                upgradeLevelSpecialsCounterMax+"",
                upgradeLevelSpecialsBarsMax+"",
                experience+"",
                level+"",
                upgradePoints+"",
                playerName,
                skeleton.Save(),
                army.soldierAmount+"",
                MyUtils.Save_Index(Overmap.heroList, overmapHero)+"",
                upgradeLevelPassiveCombo+"",
                upgradeLevelStartingCombo+""
            };
            return string.Join("#PLAYERINFO#", save);
        }

        public static PlayerInfo Load(string save)
        {
            return new PlayerInfo(save);
        }
    }

    /// <summary>
    /// Holds a level from 0 to 3 for each combo, where 0 means locked, plus the pool of comboPoints
    /// spent on upgrades. PlayerInfo.AddExperience adds the points and TryUpgrade spends them.
    /// </summary>
    public class ComboInfo
    {
        public int spike;
        public int whirlwind;
        public int healing;
        public int shield;
        public int flurry;
        public int inspire;
        public int earthshatter;
        public int refresh;
        public int bolt;
        public int superslash;
        public int superself;
        public int comboPoints;

        public ComboInfo() {

        }

        /// <summary>
        /// The save order differs from the field order: superslash is at 7 and comboPoints at 8.
        /// Refresh, bolt and superself were appended at 9 to 11 and default to "0" when missing.
        /// Save writes the same order.
        /// </summary>
        public ComboInfo(string save) {
            string[] info = MyUtils.SplitString(save, "#COMBOINFO#");
            spike = int.Parse(info[0]);
            whirlwind = int.Parse(info[1]);
            healing = int.Parse(info[2]);
            shield = int.Parse(info[3]);
            flurry = int.Parse(info[4]);
            inspire = int.Parse(info[5]);
            earthshatter = int.Parse(info[6]);
            superslash = int.Parse(info[7]);
            comboPoints = int.Parse(info[8]);
            MyUtils.StringArrPushIfIndex(9, ref info, "0");
            refresh = int.Parse(info[9]);
            MyUtils.StringArrPushIfIndex(10, ref info, "0");
            bolt = int.Parse(info[10]);
            MyUtils.StringArrPushIfIndex(11, ref info, "0");
            superself = int.Parse(info[11]);
        }

        /// <summary>
        /// Every combo goes to the cap of 3 and the point pool is emptied.
        /// </summary>
        public void SetupMaxLevel()
        {
            comboPoints = 0;
            spike = 3;
            whirlwind = 3;
            healing = 3;
            shield = 3;
            flurry = 3;
            inspire = 3;
            earthshatter = 3;
            superslash = 3;
            refresh = 3;
            bolt = 3;
            superself = 3;
        }

        public bool IsComboUnlocked(Player.Combo combo)
        {
            // Combos missing from GetLevel's switch return -1 there and count as locked.
            return GetLevel(combo) > 0;
        }

        public int GetLevel(Player.Combo combo)
        {
            switch(combo)
            {
                case Player.Combo.Spike:
                    return spike;
                case Player.Combo.Whirlwind:
                    return whirlwind;
                case Player.Combo.Healing:
                    return healing;
                case Player.Combo.Shield:
                    return shield;
                case Player.Combo.Flurry:
                    return flurry;
                case Player.Combo.Inspire:
                    return inspire;
                case Player.Combo.Earthshatter:
                    return earthshatter;
                case Player.Combo.Refresh:
                    return refresh;
                case Player.Combo.Bolt:
                    return bolt;
                case Player.Combo.SuperSlash:
                    return superslash;
                case Player.Combo.SuperSelf:
                    return superself;
                default: return -1;
            }  
        }

        public bool CanUpgrade(Player.Combo combo)
        {
            // 3 is the top level for every combo, and GetEffect has values for levels 1 to 3.
            return GetLevel(combo) < 3;
        }

        /// <summary>
        /// Raises the level by one below the cap without paying. A combo with no case below passes
        /// CanUpgrade but changes nothing.
        /// </summary>
        public void Upgrade(Player.Combo combo)
        {
            if (CanUpgrade(combo))
            {
                switch (combo)
                {
                    case Player.Combo.Spike:
                        spike++;
                        break;
                    case Player.Combo.Whirlwind:
                        whirlwind++;
                        break;
                    case Player.Combo.Healing:
                        healing++;
                        break;
                    case Player.Combo.Shield:
                        shield++;
                        break;
                    case Player.Combo.Flurry:
                        flurry++;
                        break;
                    case Player.Combo.Inspire:
                        inspire++;
                        break;
                    case Player.Combo.Earthshatter:
                        earthshatter++;
                        break;
                    case Player.Combo.Refresh:
                        refresh++;
                        break;
                    case Player.Combo.Bolt:
                        bolt++;
                        break;
                    case Player.Combo.SuperSlash:
                        superslash++;
                        break;
                    case Player.Combo.SuperSelf:
                        superself++;
                        break;
                    default: break;
                }  
            }
        }

        /// <summary>
        /// default is stacked with Spike, so an unlisted combo returns Spike's effect. The overload
        /// below receives the combo's current level.
        /// </summary>
        public object GetEffect(Player.Combo combo)
        {
            switch (combo)
            {
                default:
                case Player.Combo.Spike:        return GetEffect(combo, spike);
                case Player.Combo.Whirlwind:    return GetEffect(combo, whirlwind);
                case Player.Combo.Shield:       return GetEffect(combo, shield);
                case Player.Combo.Healing:      return GetEffect(combo, healing);
                case Player.Combo.Refresh:      return GetEffect(combo, refresh);
                case Player.Combo.Bolt:         return GetEffect(combo, bolt);
                case Player.Combo.Inspire:      return GetEffect(combo, inspire);
                case Player.Combo.Flurry:       return GetEffect(combo, flurry);
                case Player.Combo.Earthshatter: return GetEffect(combo, earthshatter);
                case Player.Combo.SuperSlash:   return GetEffect(combo, superslash);
                case Player.Combo.SuperSelf:    return GetEffect(combo, superself);
            }
        }

        /// <summary>
        /// The boxed type depends on the combo: float[] for Spike, Refresh, Bolt, Inspire,
        /// Earthshatter and SuperSelf; float for Whirlwind, Shield and SuperSlash; int for Healing
        /// and Flurry. Unboxing to the wrong type throws InvalidCastException, so callers must cast
        /// per combo. Level 0 and out-of-range levels fall through to 0f.
        /// </summary>
        public object GetEffect(Player.Combo combo, int level)
        {
            switch (combo)
            {
                case Player.Combo.Spike:
                    switch (level)
                    {
                        case 1: return new float[] { 50f, 60f };
                        case 2: return new float[] { 65f, 75f };
                        case 3: return new float[] { 80f, 90f };
                    }
                    break;
                case Player.Combo.Whirlwind:
                    switch (level)
                    {
                        case 1: return 35f;
                        case 2: return 42f;
                        case 3: return 50f;
                    }
                    break;
                case Player.Combo.Shield:
                    switch (level)
                    {
                        case 1: return 20f;
                        case 2: return 25f;
                        case 3: return 30f;
                    }
                    break;
                case Player.Combo.Healing:
                    switch (level)
                    {
                        // These are int literals and so are boxed as int, unlike the float results
                        // of the neighbouring combos.
                        case 1: return 70;
                        case 2: return 125;
                        case 3: return 200;
                    }
                    break;
                case Player.Combo.Refresh:
                    switch (level)
                    {
                        case 1: return new float[] { 3f, 4f };
                        case 2: return new float[] { 4f, 4.5f };
                        case 3: return new float[] { 5f, 5f };
                    }
                    break;
                case Player.Combo.Bolt:
                    switch (level)
                    {
                        case 1: return new float[] { 160f, 1f, 5f, 30f };
                        case 2: return new float[] { 220f, 1.3f, 8f, 50f };
                        case 3: return new float[] { 310f, 1.6f, 15f, 80f };
                    }
                    break;
                case Player.Combo.Inspire:
                    switch (level)
                    {
                        case 1: return new float[] { 90f, 20f };
                        case 2: return new float[] { 120f, 25f };
                        case 3: return new float[] { 140f, 30f };
                    }
                    break;
                case Player.Combo.Flurry:
                    switch(level)
                    {
                        case 1: return 2;
                        case 2: return 3;
                        case 3: return 4;
                    }
                    break;
                case Player.Combo.Earthshatter:
                    switch (level)
                    {
                        case 1: return new float[] { 100f, 15f };
                        case 2: return new float[] { 125f, 22f };
                        case 3: return new float[] { 150f, 30f };
                    }
                    break;
                case Player.Combo.SuperSlash:
                    switch (level)
                    {
                        case 1: return 180f;
                        case 2: return 200f;
                        case 3: return 250f;
                    }
                    break;
                case Player.Combo.SuperSelf:
                    switch (level)
                    {
                        case 1: return new float[] { 8f };
                        case 2: return new float[] { 11f };
                        case 3: return new float[] { 15f };
                    }
                    break;
            }
            // Reached for locked (level 0) combos, levels above 3 and unlisted combos. The result
            // is a boxed float even for combos whose normal result is an int or an array.
            return 0f;
        }

        public int GetUpgradeCost(Player.Combo combo)
        {
            // Each listed combo is priced by its current level through the overload below; an
            // unlisted combo costs 0.
            switch (combo)
            {
                case Player.Combo.Whirlwind:
                case Player.Combo.Spike:
                case Player.Combo.Healing:
                case Player.Combo.Inspire:
                case Player.Combo.SuperSlash:
                case Player.Combo.Shield:
                case Player.Combo.Flurry:
                case Player.Combo.Earthshatter:
                case Player.Combo.Refresh:
                case Player.Combo.Bolt:
                case Player.Combo.SuperSelf:
                    return GetUpgradeCost(GetLevel(combo));
                default: return 0;
            }
        }

        public int GetUpgradeCost(int level)
        {
            // The next step costs the level plus one: 1, 2, 3. Unlocking a combo and raising it to
            // 3 costs 6 points in all.
            switch(level)
            {
                default:
                case 0: return 1;
                case 1: return 2;
                case 2: return 3;
            }
        }

        /// <summary>
        /// Pays and upgrades, then checks achievements against the new levels. Example: spike at 2
        /// with 3 points costs 3, leaving 0 points and spike at 3; CanUpgrade is now false, so
        /// maxOutOneCombo is tried. unlockEveryCombo is tried once at least 10 of the 11 listed
        /// combos are unlocked.
        /// </summary>
        public bool TryUpgrade(Player.Combo combo) {
            if (CanUpgrade(combo) && comboPoints >= GetUpgradeCost(combo)) {
                comboPoints -= GetUpgradeCost(combo);
                Upgrade(combo);
                if (GetKnownCombos().Length >= 10)
                    Steamworks_Stats.TryAchievement("unlockEveryCombo");
                if (!CanUpgrade(combo))
                    Steamworks_Stats.TryAchievement("maxOutOneCombo");
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same order the load constructor reads, with comboPoints at index 8.
        /// </summary>
        public string Save()
        {
            string[] save = new string[] {
            spike + "",
            whirlwind + "",
            healing + "",
            shield + "",
            flurry + "",
            inspire + "",
            earthshatter + "",
            superslash + "",
            comboPoints + "",
            refresh + "",
            bolt + "",
            superself + ""
            };
            return string.Join("#COMBOINFO#", save);
        }

        public static ComboInfo Load(string save)
        {
            return new ComboInfo(save);
        }

        /// <summary>
        /// Starts from all eleven combos in a fixed order and removes the locked ones. After
        /// RemoveAt, i-- makes the loop re-check the index the next element has shifted into.
        /// Example: with only Spike and Whirlwind unlocked, the result is [Spike, Whirlwind].
        /// </summary>
        public Player.Combo[] GetKnownCombos()
        {
            List<Player.Combo> comboList = new List<Player.Combo>() { Player.Combo.Spike, Player.Combo.Healing, Player.Combo.Whirlwind, Player.Combo.Shield, Player.Combo.Flurry, Player.Combo.Inspire,Player.Combo.Refresh, Player.Combo.Bolt, Player.Combo.Earthshatter, Player.Combo.SuperSlash,Player.Combo.SuperSelf };

            for (int i = 0; i < comboList.Count; i++)
            {
                if (!IsComboUnlocked(comboList[i]))
                {
                    comboList.RemoveAt(i);
                    i--;
                }
            }
            return comboList.ToArray();
        }

        public static string GetComboText(Player.Combo combo)
        {
            // Unlisted combos return the literal "-1" instead of a localized name.
            switch (combo)
            {
                case Player.Combo.Spike:
                    return Localization.GetString(Localization.Key.Combo_Spike);
                case Player.Combo.Whirlwind:
                    return Localization.GetString(Localization.Key.Combo_Whirlwind);
                case Player.Combo.Healing:
                    return Localization.GetString(Localization.Key.Combo_Healing);
                case Player.Combo.Shield:
                    return Localization.GetString(Localization.Key.Combo_Shield);
                case Player.Combo.Flurry:
                    return Localization.GetString(Localization.Key.Combo_Flurry);
                case Player.Combo.Inspire:
                    return Localization.GetString(Localization.Key.Combo_Inspire);
                case Player.Combo.Earthshatter:
                    return Localization.GetString(Localization.Key.Combo_Earthshatter);
                case Player.Combo.Refresh:
                    return Localization.GetString(Localization.Key.Combo_Refresh);
                case Player.Combo.Bolt:
                    return Localization.GetString(Localization.Key.Combo_Bolt);
                case Player.Combo.SuperSlash:
                    return Localization.GetString(Localization.Key.Combo_SuperSlash);
                case Player.Combo.SuperSelf:
                    return Localization.GetString(Localization.Key.Combo_SuperSelf);
                default: return "-1";
            }
        }

        public static int GetComboBarCost(Player.Combo combo)
        {
            // Bars needed to fire a combo: 1 for the basic seven, 2 for Inspire and Earthshatter,
            // 4 for SuperSlash and SuperSelf, and -1 for anything else.
            switch (combo)
            {
                case Player.Combo.Whirlwind:
                case Player.Combo.Spike:
                case Player.Combo.Healing:
                case Player.Combo.Shield:
                case Player.Combo.Flurry:
                case Player.Combo.Refresh:
                case Player.Combo.Bolt:
                    return 1;
                case Player.Combo.Inspire:
                case Player.Combo.Earthshatter:
                    return 2;
                case Player.Combo.SuperSlash:
                case Player.Combo.SuperSelf:
                    return 4;
                default: return -1;
            }
        }

        public static Player.GamepadButton[] GetComboButtons(Player.Combo combo)
        {
            // Each combo is a four-press sequence of face buttons. An unlisted combo returns a
            // one-element array holding the enum's default value.
            switch(combo)
            {
                case Player.Combo.Spike:
                    return new Player.GamepadButton[] { Player.GamepadButton.Y, Player.GamepadButton.Y, Player.GamepadButton.Y, Player.GamepadButton.Y};
                case Player.Combo.Whirlwind:
                    return new Player.GamepadButton[] { Player.GamepadButton.X, Player.GamepadButton.X, Player.GamepadButton.X, Player.GamepadButton.X };
                case Player.Combo.Healing:
                    return new Player.GamepadButton[] { Player.GamepadButton.A, Player.GamepadButton.A, Player.GamepadButton.A, Player.GamepadButton.A };
                case Player.Combo.Shield:
                    return new Player.GamepadButton[] { Player.GamepadButton.A, Player.GamepadButton.A, Player.GamepadButton.B, Player.GamepadButton.B };
                case Player.Combo.Flurry:
                    return new Player.GamepadButton[] { Player.GamepadButton.X, Player.GamepadButton.Y, Player.GamepadButton.X, Player.GamepadButton.Y };
                case Player.Combo.Inspire:
                    return new Player.GamepadButton[] { Player.GamepadButton.A, Player.GamepadButton.Y, Player.GamepadButton.Y, Player.GamepadButton.A };
                case Player.Combo.Earthshatter:
                    return new Player.GamepadButton[] { Player.GamepadButton.Y, Player.GamepadButton.X, Player.GamepadButton.X, Player.GamepadButton.Y };
                case Player.Combo.SuperSlash:
                    return new Player.GamepadButton[] { Player.GamepadButton.B, Player.GamepadButton.B, Player.GamepadButton.B, Player.GamepadButton.B };
                case Player.Combo.Refresh:
                    return new Player.GamepadButton[] { Player.GamepadButton.A, Player.GamepadButton.B, Player.GamepadButton.B, Player.GamepadButton.A };
                case Player.Combo.Bolt:
                    return new Player.GamepadButton[] { Player.GamepadButton.Y, Player.GamepadButton.Y, Player.GamepadButton.X, Player.GamepadButton.X };
                case Player.Combo.SuperSelf:
                    return new Player.GamepadButton[] { Player.GamepadButton.B, Player.GamepadButton.B, Player.GamepadButton.A, Player.GamepadButton.A };
                default:
                    return new Player.GamepadButton[1];
            }
        }
    }

    /// <summary>
    /// Character appearance built from part indices. Textures are built lazily: the getters build
    /// on first use and keep the result, so ReBuildSpriteSheet must be called after any index
    /// changes. Two string formats are supported: #SKELETON# for game saves, and "&amp;" formats
    /// for index-based or name-based exchange.
    /// </summary>
    public class Skeleton : ISkeleton
    {
        private Texture2D spriteSheet;
        private Texture2D spriteSheetOvermap;
		/// <summary>
		/// The parameterless constructor uses these to pick indices from total to 2 * total - 1,
		/// and the load fixup uses them as offsets.
		/// </summary>
		private const int helmetTotalAmount = 8;
		private const int bodyTotalAmount = 8;
		private const int weaponTotalAmount = 8;
		public bool isEnemy;
        /// <summary>
        /// Tags the texture names. UnityEngine.Random.Range with ints excludes the maximum, so
        /// values run from 1000 to 9998, and two skeletons can share one.
        /// </summary>
        public int randomId = UnityEngine.Random.Range(1000, 9999);
        //Sprites in use
        public int headIndex;
        public int eyesIndex;
        public int helmetIndex;
        public int bodyIndex;
        public int handIndex;
        public int weaponIndex;
        public int weaponSecondaryIndex;
        public int beardIndex;
        public bool usingBeard;
        public bool usingGloves;
        public bool usingHelmet;
        public int skinColorIndex;
        public int hairIndex;
        public int hairColorIndex;
        public int footIndex;

		/// <summary>
		/// When false, BuildSpriteSheetOvermap scales the overmap sheet down to 512 by 512.
		/// PlayerInfo sets it true for the player.
		/// </summary>
		private bool forceHighQualityOvermapSpritesheet;

		//Used for building spritesheets
		public static Color[] blackArr;

		/// <summary>
		/// Picks helmet, body and weapon from the second block of each category: Random.Range(0, 8)
		/// added to 8 gives 8 to 15. Skin is 0 to 7, and gloves appear when Random.Range(0, 3)
		/// returns 0, one time in three.
		/// </summary>
		public Skeleton() 
		{
            Debug.Log("Building default skeleton...");
			isEnemy = false;
			headIndex = 0;
			eyesIndex = 0;
			handIndex = 0;
			beardIndex = 0;
			hairIndex = 0;
            footIndex = 0;
            helmetIndex = helmetTotalAmount+ UnityEngine.Random.Range(0, helmetTotalAmount);
            bodyIndex = bodyTotalAmount + UnityEngine.Random.Range(0, bodyTotalAmount);
            weaponIndex = weaponTotalAmount + UnityEngine.Random.Range(0, weaponTotalAmount);
            skinColorIndex = UnityEngine.Random.Range(0, 8);
            weaponSecondaryIndex = 0;
			hairColorIndex = 0;
			usingGloves = UnityEngine.Random.Range(0, 3) == 0;
			usingHelmet = true;
			usingBeard = false;
		}

		public Skeleton(bool isEnemy, bool increaseSpriteUseCount) 
		{
            Debug.Log("Building skeleton...");
			this.isEnemy = isEnemy;
			// Randomize draws from GameSettings using isEnemy, so isEnemy is set first.
			Randomize();
			if (increaseSpriteUseCount) TriggerUsageCount();
		}

		/// <summary>
		/// Reads the sixteen #SKELETON# fields in Save order and defaults the foot index for
		/// shorter saves. For each entry from GameHandler.GetPreviousSaveVersions that matches the
		/// case below, non-enemy helmet, body and weapon indices move up by their category totals
		/// and the secondary index by 5.
		/// </summary>
		public Skeleton(string save)
		{
			string[] savedInfo = MyUtils.SplitString(save, "#SKELETON#");
			isEnemy = savedInfo[0] == "1";
			headIndex = int.Parse(savedInfo[1]);
			eyesIndex = int.Parse(savedInfo[2]);
			helmetIndex = int.Parse(savedInfo[3]);
			bodyIndex = int.Parse(savedInfo[4]);
			handIndex = int.Parse(savedInfo[5]);
			weaponIndex = int.Parse(savedInfo[6]);
			beardIndex = int.Parse(savedInfo[7]);
			usingBeard = savedInfo[8] == "1";
			usingGloves = savedInfo[9] == "1";
			usingHelmet = savedInfo[10] == "1";
			skinColorIndex = int.Parse(savedInfo[11]);
			hairIndex = int.Parse(savedInfo[12]);
			hairColorIndex = int.Parse(savedInfo[13]);
			weaponSecondaryIndex = int.Parse(savedInfo[14]);
            MyUtils.StringArrPushIfIndex(15, ref savedInfo, "0");
            footIndex = int.Parse(savedInfo[15]);

            foreach (string version in GameHandler.GetPreviousSaveVersions())
            {
                switch (version)
                {
                    case "0.17b":
                        Debug.Log("0.17b - Fixing previous Skeleton version");
                        if (!isEnemy)
                        {
                            helmetIndex += helmetTotalAmount;
                            bodyIndex += bodyTotalAmount;
                            weaponIndex += weaponTotalAmount;
                            weaponSecondaryIndex += 5; // 8 - 3
                        }
                        break;
                    default: break;
                }
            }
        }

		/// <summary>
		/// SpriteIndex reads the same sixteen fields as the #SKELETON# constructor, split on
		/// "&amp;". SpriteName reads nine fields, turns the four part names back into indices
		/// through GameSettings, and zeroes the other parts. The default label sends any other type
		/// to SpriteIndex.
		/// </summary>
		private Skeleton(string save, Skeleton.SaveType saveType)
		{
			string[] savedInfo = MyUtils.SplitString(save, "&");
			switch (saveType)
			{
				default:
				case SaveType.SpriteIndex:
					isEnemy = savedInfo[0] == "1";
					headIndex = int.Parse(savedInfo[1]);
					eyesIndex = int.Parse(savedInfo[2]);
					helmetIndex = int.Parse(savedInfo[3]);
					bodyIndex = int.Parse(savedInfo[4]);
					handIndex = int.Parse(savedInfo[5]);
					weaponIndex = int.Parse(savedInfo[6]);
					beardIndex = int.Parse(savedInfo[7]);
					usingBeard = savedInfo[8] == "1";
					usingGloves = savedInfo[9] == "1";
					usingHelmet = savedInfo[10] == "1";
					skinColorIndex = int.Parse(savedInfo[11]);
					hairIndex = int.Parse(savedInfo[12]);
					hairColorIndex = int.Parse(savedInfo[13]);
					weaponSecondaryIndex = int.Parse(savedInfo[14]);
					MyUtils.StringArrPushIfIndex(15, ref savedInfo, "0");
					footIndex = int.Parse(savedInfo[15]);
					break;
				case SaveType.SpriteName:
					headIndex = 0;
					eyesIndex = 0;
					handIndex = 0;
					beardIndex = 0;
					hairIndex = 0;
					hairColorIndex = 0;
					footIndex = 0;

					isEnemy = savedInfo[0] == "1";
					usingBeard = savedInfo[1] == "1";
					usingGloves = savedInfo[2] == "1";
					usingHelmet = savedInfo[3] == "1";
					skinColorIndex = int.Parse(savedInfo[4]);

					helmetIndex = GameSettings.GetIndexFromName(savedInfo[5], GameSettings.SpriteType.Helmet_Down);
					bodyIndex = GameSettings.GetIndexFromName(savedInfo[6], GameSettings.SpriteType.Body_Down);
					weaponIndex = GameSettings.GetIndexFromName(savedInfo[7], GameSettings.SpriteType.Weapon);
					weaponSecondaryIndex = GameSettings.GetIndexFromName(savedInfo[8], GameSettings.SpriteType.Secondary);
					break;
			}
		}

		public bool IsWorkshop()
		{
			return false;
		}

		/// <summary>
		/// Registers a use of this skeleton's four selectable parts with GameSettings. The
		/// two-argument constructor calls it when asked, and GetNewSkeleton passes that choice
		/// through.
		/// </summary>
		public void TriggerUsageCount()
		{
			GameSettings.IncreaseUseCount(GameSettings.SpriteType.Helmet_Down, helmetIndex);
			GameSettings.IncreaseUseCount(GameSettings.SpriteType.Body_Down, bodyIndex);
			GameSettings.IncreaseUseCount(GameSettings.SpriteType.Weapon, weaponIndex);
			GameSettings.IncreaseUseCount(GameSettings.SpriteType.Secondary, weaponSecondaryIndex);
		}

		/// <summary>
		/// The PlayerInfo constructors call this right after creating the skeleton, so the player's
		/// overmap sheet stays at full size.
		/// </summary>
		public void SetForceHighQualityOvermapSpritesheet(bool set)
		{
			forceHighQualityOvermapSpritesheet = set;
		}

        #region NextPrev

        /// <summary>
        /// Fixed parts are reset to 0, and the four selectable parts plus skin are drawn from
        /// GameSettings for the enemy or friendly pool. Gloves appear one time in three. Textures
        /// are not rebuilt here.
        /// </summary>
        public void Randomize()
        {
            headIndex = 0;
            eyesIndex = 0;
            handIndex = 0;
            beardIndex = 0;
            hairIndex = 0;
            footIndex = 0;

            helmetIndex = GameSettings.GetRandomIndex(GameSettings.SpriteType.Helmet_Down, isEnemy);
            bodyIndex = GameSettings.GetRandomIndex(GameSettings.SpriteType.Body_Down, isEnemy);
            weaponIndex = GameSettings.GetRandomIndex(GameSettings.SpriteType.Weapon, isEnemy);
            skinColorIndex = GameSettings.GetRandomIndex_SkinColor();
            weaponSecondaryIndex = GameSettings.GetRandomIndex(GameSettings.SpriteType.Secondary, isEnemy);
            hairColorIndex = 0;
            usingGloves = UnityEngine.Random.Range(0, 3) == 0;
            usingHelmet = true;
            usingBeard = false;
        }

		public void NextHelmet() {
			// Cycling goes through GameSettings for the matching pool. The sprite sheet keeps the
			// old look until ReBuildSpriteSheet runs.
			helmetIndex = GameSettings.GetNextIndex(GameSettings.SpriteType.Helmet_Down, helmetIndex, isEnemy);
		}

		public void NextBody() {
			bodyIndex = GameSettings.GetNextIndex(GameSettings.SpriteType.Body_Down, bodyIndex, isEnemy);
		}

		public void NextWeapon() {
			weaponIndex = GameSettings.GetNextIndex(GameSettings.SpriteType.Weapon, weaponIndex, isEnemy);
		}

		public void NextSkinColor() {
            skinColorIndex = GameSettings.GetNextIndex_SkinColor(skinColorIndex);
		}

		/// <summary>
		/// Gloves are a plain toggle, so this one method serves both directions.
		/// </summary>
		public void NextGloves() {
			usingGloves = !usingGloves;
		}
		public void PrevHelmet() {
			helmetIndex = GameSettings.GetPrevIndex(GameSettings.SpriteType.Helmet_Down, helmetIndex, isEnemy);
		}

		public void PrevBody() {
			bodyIndex = GameSettings.GetPrevIndex(GameSettings.SpriteType.Body_Down, bodyIndex, isEnemy);
		}

		public void PrevWeapon() {
			weaponIndex = GameSettings.GetPrevIndex(GameSettings.SpriteType.Weapon, weaponIndex, isEnemy);
		}

		public void PrevSkinColor() {
            skinColorIndex = GameSettings.GetPrevIndex_SkinColor(skinColorIndex);
		}
		#endregion

		#region ReBuild SpriteSheet
		/// <summary>
		/// The main sheet is built first, because BuildSpriteSheetOvermap copies its pixels.
		/// </summary>
		public void ReBuildSpriteSheet() {
			BuildSpriteSheet();
			BuildSpriteSheetOvermap();
		}

		/// <summary>
		/// Frees the old texture, then composes a 1024 by 1024 sheet. SetPixels counts from the
		/// bottom-left: weapon and secondary fill the top row, helmets sit in the column at x 384
		/// and bodies at x 128 (down, right, up from top to bottom), and heads, hand and foot run
		/// down the column at x 0. Any exception switches on low-memory mode, saves the options and
		/// quits.
		/// </summary>
		private void BuildSpriteSheet()
		{
            // Destroying the previous texture releases it before a replacement is allocated, so
            // repeated rebuilds do not keep old textures around.
            if (spriteSheet != null) UnityEngine.Object.Destroy(spriteSheet);
            try
            {
                Color[] helmetArr = GameSettings.GetColorArr(GameSettings.SpriteType.Helmet_Down, helmetIndex);
                Color[] helmetRightArr = GameSettings.GetColorArr(GameSettings.SpriteType.Helmet_Right, helmetIndex);
                Color[] helmetUpArr = GameSettings.GetColorArr(GameSettings.SpriteType.Helmet_Up, helmetIndex);

                Color[] headArr = GameSettings.GetColorArr(GameSettings.SpriteType.Head_Down, headIndex, skinColorIndex, eyesIndex);
                Color[] headUpArr = GameSettings.GetColorArr(GameSettings.SpriteType.Head_Up, headIndex, skinColorIndex, eyesIndex);
                Color[] headRightArr = GameSettings.GetColorArr(GameSettings.SpriteType.Head_Right, headIndex, skinColorIndex, eyesIndex);

                Color[] bodyArr = GameSettings.GetColorArr(GameSettings.SpriteType.Body_Down, bodyIndex);
                Color[] bodyRightArr = GameSettings.GetColorArr(GameSettings.SpriteType.Body_Right, bodyIndex);
                Color[] bodyUpArr = GameSettings.GetColorArr(GameSettings.SpriteType.Body_Up, bodyIndex);

                Color[] handArr = GameSettings.GetColorArr(GameSettings.SpriteType.Hand, handIndex, skinColorIndex, usingGloves);

                Color[] footArr = GameSettings.GetColorArr(GameSettings.SpriteType.Foot, footIndex);

                Color[] weaponArr = GameSettings.GetColorArr(GameSettings.SpriteType.Weapon, weaponIndex);
                Color[] weaponSecondaryArr = GameSettings.GetColorArr(GameSettings.SpriteType.Secondary, weaponSecondaryIndex);

                // Each part array must hold exactly the pixels of its block (256 by 256 or 128 by
                // 128). A mismatch makes SetPixels throw and ends in the catch below.
                spriteSheet = new Texture2D(1024, 1024, TextureFormat.ARGB32, true);
                if (blackArr == null)
                {
                    // A colour with alpha 0 makes the cleared areas transparent. The array is
                    // static, built once and shared by every Skeleton.
                    Color black = new Color(0f, 0f, 0f, 0f);
                    blackArr = new Color[1024 * 1024];
                    for (int i = 0; i < blackArr.Length; i++)
                    {
                        blackArr[i] = black;
                    }
                }
                // Clearing the whole sheet first makes the gaps between parts transparent.
                spriteSheet.SetPixels(0, 0, 1024, 1024, blackArr);
                spriteSheet.SetPixels(384, 512, 256, 256, helmetArr);
                spriteSheet.SetPixels(384, 256, 256, 256, helmetRightArr);
                spriteSheet.SetPixels(384, 0, 256, 256, helmetUpArr);

                spriteSheet.SetPixels(0, 640, 128, 128, headArr);
                spriteSheet.SetPixels(0, 512, 128, 128, headRightArr);
                spriteSheet.SetPixels(0, 384, 128, 128, headUpArr);

                spriteSheet.SetPixels(128, 512, 256, 256, bodyArr);
                spriteSheet.SetPixels(128, 256, 256, 256, bodyRightArr);
                spriteSheet.SetPixels(128, 0, 256, 256, bodyUpArr);

                spriteSheet.SetPixels(0, 256, 128, 128, handArr);
                spriteSheet.SetPixels(0, 128, 128, 128, footArr);

                spriteSheet.SetPixels(0, 768, 256, 256, weaponArr);
                spriteSheet.SetPixels(256, 768, 256, 256, weaponSecondaryArr);

                // Apply uploads the pixels, including mipmaps since the texture was created with
                // them. Compression in low-memory mode happens after this upload.
                spriteSheet.Apply();
                spriteSheet.name = "Spritesheet_"+randomId;
                if (Options.LowMemoryMode) spriteSheet.Compress(false);
            }
            catch
            {
                Options.LowMemoryMode = true;
                Options.Save(false);
                Application.Quit();
            }
        }
	

	    /// <summary>
	    /// Starts from a copy of the main sheet, building it if needed. It then clears the hand,
	    /// foot, weapon and secondary blocks, masks the down-facing body with the overmap body
	    /// mask, and scales to 512 by 512 unless forced to full size. Failures take the same
	    /// low-memory quit path as the main sheet.
	    /// </summary>
	    private void BuildSpriteSheetOvermap()
	    {
            if (spriteSheetOvermap != null) UnityEngine.Object.Destroy(spriteSheetOvermap);
            try
            {
                Texture2D tex = new Texture2D(1024, 1024, TextureFormat.ARGB32, true);
                Texture2D originalSpriteSheet = GetSkeletonSpriteSheet();
                Color[] spritesheetPixels = originalSpriteSheet.GetPixels(0, 0, 1024, 1024);
                tex.SetPixels(0, 0, 1024, 1024, spritesheetPixels);

                if (blackArr == null)
                {
                    Color black = new Color(0f, 0f, 0f, 0f);
                    blackArr = new Color[1024 * 1024];
                    for (int i = 0; i < blackArr.Length; i++)
                        blackArr[i] = black;
                }
                // These four blocks are the hand, foot, weapon and secondary positions used by
                // BuildSpriteSheet, so the overmap sheet shows only head, helmet and body.
                tex.SetPixels(0, 256, 128, 128, blackArr);
                tex.SetPixels(0, 128, 128, 128, blackArr);

                tex.SetPixels(0, 768, 256, 256, blackArr);
                tex.SetPixels(256, 768, 256, 256, blackArr);

                // Only the down-facing body block at (128, 512) is masked, and the masked pixels
                // are written back to the same place.
                Color[] bodyDownArr = tex.GetPixels(128, 512, 256, 256);
                Color[] bodyMaskArr = SpriteHolder.instance.overmapTexture_BodyMask.GetPixels(0, 0, 256, 256);

                MyUtils.MaskColorArrays(bodyDownArr, bodyMaskArr);

                tex.SetPixels(128, 512, 256, 256, bodyDownArr);

                tex.Apply();

                // TextureScale.Bilinear resizes to 512 by 512, a quarter of the pixels, unless the
                // flag is set.
                if (!forceHighQualityOvermapSpritesheet) TextureScale.Bilinear(tex, 512, 512);
                if (Options.LowMemoryMode) tex.Compress(false);

                tex.name = "SpritesheetOvermap_" + randomId;
                spriteSheetOvermap = tex;
            }
            catch
            {
                Options.LowMemoryMode = true;
                Options.Save(false);
                Application.Quit();
            }
        }
		#endregion

		public Texture2D GetSkeletonSpriteSheetOvermap()
		{
			// Builds on the first request only. Later calls return the cached texture until
			// ReBuildSpriteSheet replaces it.
			if (spriteSheetOvermap == null)
			{
                BuildSpriteSheetOvermap();
			}
			return spriteSheetOvermap;
		}

		public Texture2D GetSkeletonSpriteSheet()
		{
			if (spriteSheet == null)
			{
                BuildSpriteSheet();
			}
			return spriteSheet;
		}

		/// <summary>
		/// Same sixteen fields as Save_SpriteIndex but joined with #SKELETON#, which LoadSkeleton
		/// uses to tell this type from SkeletonFullKnight.
		/// </summary>
		public string Save()
		{
			string[] save = new string[16] {
			isEnemy ? "1" : "0",
			headIndex+"",
			eyesIndex+"",
			helmetIndex +"",
			bodyIndex+"",
			handIndex+"",
			weaponIndex+"",
			beardIndex+"",
			usingBeard ? "1" : "0",
			usingGloves ? "1" : "0",
			usingHelmet ? "1" : "0",
			skinColorIndex+"",
			hairIndex+"",
			hairColorIndex+"",
			weaponSecondaryIndex+"",
            footIndex+""
			};
			return string.Join("#SKELETON#", save);
		}

        /// <summary>
        /// When GameSettings has full knights for this side, a coin flip from Random.Range(0, 2)
        /// picks a SkeletonFullKnight half the time. When it has none, a regular Skeleton is built.
        /// </summary>
        public static ISkeleton GetNewSkeleton(bool isEnemy, bool increaseSpriteUseCount)
        {
            if (!GameSettings.HasFullKnightsToSpawn(isEnemy))
            {
                return new Skeleton(isEnemy, increaseSpriteUseCount);
            }

            if (UnityEngine.Random.Range(0, 2) == 0)
            {
                string fullKnightSpriteName = GameSettings.GetRandomFullKnightAvailableToSpawn(isEnemy);
                return new SkeletonFullKnight(isEnemy, fullKnightSpriteName, increaseSpriteUseCount);
            }
            return new Skeleton(isEnemy, increaseSpriteUseCount);
        }

        /// <summary>
        /// Dispatches on which separator the string contains. A string with neither separator
        /// yields null, as does empty input.
        /// </summary>
        public static ISkeleton LoadSkeleton(string save) {
            if (save == string.Empty) return null;
            if (save.Contains("#SKELETON#")) {
                return Load(save);
            }
            else if (save.Contains("#SKELETONFULLKNIGHT#")) {
                return SkeletonFullKnight.Load(save);
            }
            else {
                return null;
            }
        }

        public ISkeleton Clone()
        {
            // Round-trips through Save and Load, so the copy gets the same part choices but its
            // own randomId and no built textures.
            return Skeleton.Load(this.Save());
        }

        /// <summary>
        /// Empty input gives null; anything else goes to the #SKELETON# constructor.
        /// </summary>
        public static ISkeleton Load(string save)
		{
			if (save == string.Empty) return null;
			return new Skeleton(save);
		}

		/// <summary>
		/// Same field order as Save but with "&amp;" as the separator; the private SpriteIndex
		/// constructor reads it back.
		/// </summary>
		public string Save_SpriteIndex()
		{
			string[] save = new string[16] {
			isEnemy ? "1" : "0",
			headIndex+"",
			eyesIndex+"",
			helmetIndex +"",
			bodyIndex+"",
			handIndex+"",
			weaponIndex+"",
			beardIndex+"",
			usingBeard ? "1" : "0",
			usingGloves ? "1" : "0",
			usingHelmet ? "1" : "0",
			skinColorIndex+"",
			hairIndex+"",
			hairColorIndex+"",
			weaponSecondaryIndex+"",
            footIndex+""
			};
			return string.Join("&", save);
		}

		private static Skeleton Load_SpriteIndex(string save)
		{
			if (save == string.Empty) return null;
			return new Skeleton(save, SaveType.SpriteIndex);
		}

		/// <summary>
		/// Stores names instead of indices for the four selectable parts, so loading looks them up
		/// by name through GameSettings. The name-based load path zeroes the fixed parts and hair
		/// colour.
		/// </summary>
		public string Save_SpriteName()
		{
			string[] save = new string[9] {
			isEnemy ? "1" : "0",
			usingBeard ? "1" : "0",
			usingGloves ? "1" : "0",
			usingHelmet ? "1" : "0",
			skinColorIndex+"",
			GameSettings.GetNameFromIndex(helmetIndex, GameSettings.SpriteType.Helmet_Down),
			GameSettings.GetNameFromIndex(bodyIndex, GameSettings.SpriteType.Body_Down),
			GameSettings.GetNameFromIndex(weaponIndex, GameSettings.SpriteType.Weapon),
			GameSettings.GetNameFromIndex(weaponSecondaryIndex, GameSettings.SpriteType.Secondary)
			};
			return string.Join("&", save);
		}

		private static Skeleton Load_SpriteName(string save)
		{
			if (save == string.Empty) return null;
			return new Skeleton(save, SaveType.SpriteName);
		}

        /// <summary>
        /// A regular skeleton's name format has nine fields and a full knight's has two, so more
        /// than two fields selects Skeleton.
        /// </summary>
        public static ISkeleton LoadSkeleton_SpriteName(string save)
        {
            if (save == string.Empty) return null;
            string[] savedInfo = MyUtils.SplitString(save, "&");
            if (savedInfo.Length > 2)
            {
                return Skeleton.Load_SpriteName(save);
            }
            else
            {
                return SkeletonFullKnight.Load_SpriteName(save);
            }
        }

        /// <summary>
        /// Collects the names of selected parts whose sprite is a workshop sprite. IsWorkshop on
        /// the skeleton itself returns false.
        /// </summary>
        public List<string> GetWorkshopInUse()
        {
            List<string> inUseList = new List<string>();
            GameSettings.SpriteStruct sprStruct;

            sprStruct = GameSettings.GetSpriteStructFromIndex(helmetIndex, GameSettings.SpriteType.Helmet_Down);
            if (sprStruct.IsWorkshop()) inUseList.Add(sprStruct.GetSpriteName());

            sprStruct = GameSettings.GetSpriteStructFromIndex(bodyIndex, GameSettings.SpriteType.Body_Down);
            if (sprStruct.IsWorkshop()) inUseList.Add(sprStruct.GetSpriteName());

            sprStruct = GameSettings.GetSpriteStructFromIndex(weaponIndex, GameSettings.SpriteType.Weapon);
            if (sprStruct.IsWorkshop()) inUseList.Add(sprStruct.GetSpriteName());

            sprStruct = GameSettings.GetSpriteStructFromIndex(weaponSecondaryIndex, GameSettings.SpriteType.Secondary);
            if (sprStruct.IsWorkshop()) inUseList.Add(sprStruct.GetSpriteName());

            return inUseList;
        }

        private enum SaveType
        {
            SpriteIndex,
            SpriteName,
        }
    }


    /// <summary>
    /// Appearance made of one full-knight sprite that already covers the whole sheet, identified by
    /// name instead of part indices. It follows the same lazy build, rebuild and overmap derivation
    /// rules as Skeleton and has its own static blackArr.
    /// </summary>
    public class SkeletonFullKnight: ISkeleton {

        private Texture2D spriteSheet;
        private Texture2D spriteSheetOvermap;
        public bool isEnemy;

        public string fullKnightSpriteName;
        public int randomId = UnityEngine.Random.Range(1000, 9999);
        private bool forceHighQualityOvermapSpritesheet;
        //Used for building spritesheets
        public static Color[] blackArr;

        /// <summary>
        /// Sprite use is counted only when asked, under the FullKnight type and by name.
        /// </summary>
        public SkeletonFullKnight(bool isEnemy, string fullKnightSpriteName, bool increaseSpriteUseCount)
        {
            Debug.Log("Building SkeletonFullKnight: " + fullKnightSpriteName + "; " + isEnemy + "; "  + increaseSpriteUseCount );
            this.isEnemy = isEnemy;
            this.fullKnightSpriteName = fullKnightSpriteName;
            if (increaseSpriteUseCount) TriggerUsageCount();
        }

        /// <summary>
        /// Two fields, the enemy flag and the sprite name, as Save writes them.
        /// </summary>
        public SkeletonFullKnight(string save) 
        {
            string[] savedInfo = MyUtils.SplitString(save, "#SKELETONFULLKNIGHT#");
            isEnemy = savedInfo[0] == "1";
            fullKnightSpriteName = savedInfo[1];
        }

        private SkeletonFullKnight(string save, SkeletonFullKnight.SaveType saveType) {
            string[] savedInfo = MyUtils.SplitString(save, "&");
            switch (saveType) {
                default:
                case SaveType.SpriteName:
                    isEnemy = savedInfo[0] == "1";
                    fullKnightSpriteName = savedInfo[1];
                    break;
            }
        }

        public bool IsWorkshop()
        {
            return false;
        }

        public void NextKnight()
        {
            fullKnightSpriteName = GameSettings.GetNextFullKnightSpriteName(this.fullKnightSpriteName, isEnemy);
        }

        public void PrevKnight()
        {
            fullKnightSpriteName = GameSettings.GetPrevFullKnightSpriteName(this.fullKnightSpriteName, isEnemy);
        }

        public void TriggerUsageCount()
        {
            GameSettings.IncreaseUseCount(GameSettings.SpriteType.FullKnight, fullKnightSpriteName);
        }

        public void SetForceHighQualityOvermapSpritesheet(bool set)
        {
            forceHighQualityOvermapSpritesheet = set;
        }

        #region ReBuild SpriteSheet
        public void ReBuildSpriteSheet() {
            BuildSpriteSheet();
            BuildSpriteSheetOvermap();
        }

        /// <summary>
        /// The sprite's colour array must cover all 1024 by 1024 pixels. It is written in one call
        /// with no clearing pass, and failures take the low-memory quit path.
        /// </summary>
        private void BuildSpriteSheet()
        {
            if (spriteSheet != null) UnityEngine.Object.Destroy(spriteSheet);
            try
            {
                Color[] fullKnightArray = GameSettings.GetColorArr(GameSettings.SpriteType.FullKnight, fullKnightSpriteName);
                spriteSheet = new Texture2D(1024, 1024, TextureFormat.ARGB32, true);
                spriteSheet.SetPixels(0, 0, 1024, 1024, fullKnightArray);
                spriteSheet.Apply();
                spriteSheet.name = "Spritesheet_" + randomId;
                if (Options.LowMemoryMode) spriteSheet.Compress(false);
            }
            catch
            {
                Options.LowMemoryMode = true;
                Options.Save(false);
                Application.Quit();
            }
        }


    /// <summary>
    /// Same derivation as Skeleton's overmap sheet: copy, clear the hand, foot, weapon and
    /// secondary blocks, mask the down-facing body block, and downscale unless forced to full size.
    /// </summary>
    private void BuildSpriteSheetOvermap()
        {
            if (spriteSheetOvermap != null) UnityEngine.Object.Destroy(spriteSheetOvermap);
            try
            {
                Texture2D tex = new Texture2D(1024, 1024, TextureFormat.ARGB32, true);
                Texture2D originalSpriteSheet = GetSkeletonSpriteSheet();

                Color[] spritesheetPixels = originalSpriteSheet.GetPixels(0, 0, 1024, 1024);
                tex.SetPixels(0, 0, 1024, 1024, spritesheetPixels);

                if (blackArr == null)
                {
                    Color black = new Color(0f, 0f, 0f, 0f);
                    blackArr = new Color[1024 * 1024];
                    for (int i = 0; i < blackArr.Length; i++)
                        blackArr[i] = black;
                }
                tex.SetPixels(0, 256, 128, 128, blackArr);
                tex.SetPixels(0, 128, 128, 128, blackArr);

                tex.SetPixels(0, 768, 256, 256, blackArr);
                tex.SetPixels(256, 768, 256, 256, blackArr);

                // The body mask comes from SpriteHolder.instance, so that instance must exist
                // before an overmap sheet is built.
                Color[] bodyDownArr = tex.GetPixels(128, 512, 256, 256);
                Color[] bodyMaskArr = SpriteHolder.instance.overmapTexture_BodyMask.GetPixels(0, 0, 256, 256);

                MyUtils.MaskColorArrays(bodyDownArr, bodyMaskArr);

                tex.SetPixels(128, 512, 256, 256, bodyDownArr);

                tex.Apply();

                if(!forceHighQualityOvermapSpritesheet) TextureScale.Bilinear(tex, 512, 512);
                if (Options.LowMemoryMode) tex.Compress(false);

                tex.name = "SpritesheetOvermap_" + randomId;
                spriteSheetOvermap = tex;
            }
            catch
            {
                Options.LowMemoryMode = true;
                Options.Save(false);
                Application.Quit();
            }
        }
        #endregion

        public Texture2D GetSkeletonSpriteSheetOvermap()
        {
            if (spriteSheetOvermap == null)
            {
                BuildSpriteSheetOvermap();
            }
            return spriteSheetOvermap;
        }

        public Texture2D GetSkeletonSpriteSheet()
        {
            if (spriteSheet == null)
            {
                BuildSpriteSheet();
            }
            return spriteSheet;
        }

    /// <summary>
    /// Copies through a Save and Load round trip, which gives a new randomId and no built textures.
    /// </summary>
    public ISkeleton Clone() {
            return SkeletonFullKnight.Load(this.Save());
        }

    /// <summary>
    /// The #SKELETONFULLKNIGHT# separator is what Skeleton.LoadSkeleton checks to route the string
    /// here.
    /// </summary>
    public string Save()
        {
            string[] save = new string[2] {
            isEnemy ? "1" : "0",
            fullKnightSpriteName
            };
            return string.Join("#SKELETONFULLKNIGHT#", save);
        }

        public static ISkeleton Load(string save)
        {
            if (save == string.Empty) return null;
            return new SkeletonFullKnight(save);
        }

        /// <summary>
        /// Two "&amp;" fields; Skeleton.LoadSkeleton_SpriteName routes any string with two or fewer
        /// fields here.
        /// </summary>
        public string Save_SpriteName()
        {
            string[] save = new string[2] {
            isEnemy ? "1" : "0",
            fullKnightSpriteName,
            };
            return string.Join("&", save);
        }

        public static SkeletonFullKnight Load_SpriteName(string save)
        {
            if (save == string.Empty) return null;
            return new SkeletonFullKnight(save, SkeletonFullKnight.SaveType.SpriteName);
        }

        /// <summary>
        /// Looks the sprite up by name to get its index and then its struct, and reports the name
        /// if it is a workshop sprite.
        /// </summary>
        public List<string> GetWorkshopInUse()
        {
            List<string> inUseList = new List<string>();
            GameSettings.SpriteStruct sprStruct;
            sprStruct = GameSettings.GetSpriteStructFromIndex(GameSettings.GetIndexFromName(fullKnightSpriteName, GameSettings.SpriteType.FullKnight), GameSettings.SpriteType.FullKnight);
            if (sprStruct.IsWorkshop()) inUseList.Add(sprStruct.GetSpriteName());

            return inUseList;
        }

        private enum SaveType
        {
            SpriteName,
        }
    }

    /// <summary>
    /// One squad's gamepad button and colour. The list lives in GameState.playerSquadList and is
    /// saved through MyUtils.Save_List, with these as its entries.
    /// </summary>
    public class SquadInfo
	{
        public Player.GamepadButton gamepadButton;
        public Color squadColor;

		public SquadInfo(Player.GamepadButton gamepadButton, Color squadColor)
		{
			this.gamepadButton = gamepadButton;
			this.squadColor = squadColor;
		}

        /// <summary>
        /// For each entry from GameHandler.GetPreviousSaveVersions that matches the case below, the
        /// A-button squad's colour is replaced with the value UpgradeSquads uses.
        /// </summary>
        public SquadInfo(string save) {
            string[] content = MyUtils.SplitString(save, "#SQUADINFO#");
            gamepadButton = MyUtils.GetEnumFromString<Player.GamepadButton>(content[0]);
            squadColor = MyUtils.GetColorFromString(content[1]);


            foreach (string version in GameHandler.GetPreviousSaveVersions())
            {
                switch (version)
                {
                    // Only the A-button squad is touched; other squads keep their saved colour.
                    case "0.02":
                        if(gamepadButton == Player.GamepadButton.A)
                        {
                            Debug.Log("0.02 - Fixing green squad color");
                            squadColor = MyUtils.GetColor255(133f, 193f, 55f, 255f);
                        }
                        break;
                    default: break;
                }
            }
        }

        /// <summary>
        /// Static form of Save, passed to MyUtils.Save_List as the converter for each entry.
        /// </summary>
        public static string Save_Static(SquadInfo squadInfo) {
            return squadInfo.Save();
        }

        /// <summary>
        /// The button is saved by enum name and the colour through MyUtils.GetStringFromColor; the
        /// load constructor reads them in this order.
        /// </summary>
        public string Save() {
            string[] save = new string[2] {
            gamepadButton + "",
            MyUtils.GetStringFromColor(squadColor)
            };
            return string.Join("#SQUADINFO#", save);
        }

        public static SquadInfo Load(string save) {
            return new SquadInfo(save);
        }
    }
}
