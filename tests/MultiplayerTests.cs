/*
 * Plays multiplayer defense battles as the host side. StartBattle runs the init and load commands
 * from the main menu and isolates the scene. Receive feeds the other peer's messages in as hex
 * packets and then runs one frame, and Sent captures the "[send ...]" lines printed while an
 * action runs. Received unit and player messages are checked against what the units and the remote
 * player then do, and sent packets are matched by their hex prefix, ids and payload. The
 * constructor makes this machine the host with sending on, and Dispose puts the game back in
 * campaign mode for the tests that follow.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// A multiplayer battle started as a person starts it (GameState.Init in a multiplayer
/// mode, then "GameScene"), this machine hosting: the other peer's unit and player messages typed in
/// as packets, the remote player mirroring the other player, and the packets this machine sends.
/// </summary>
public class MultiplayerTests : IDisposable {

    public MultiplayerTests() {
        TestScene.Reset();
        Multiplayer.isHost = true;
        // Sending must be on for Sent to see any packets; one test turns it off briefly and back
        // on.
        Multiplayer_Both.IgnoreSendData = false;
    }

    public void Dispose() {
        // The other tests play single battles.
        GameState.ResetInit();
        GameState.Init(GameState.GameMode.Campaign);
        Multiplayer.isHost = true;
    }

    private static void Run(params string[] lines) {
        foreach (string line in lines) Host.Run(line);
    }

    /// <summary>
    /// Starts the battle from the main menu as README says, and takes the scene's own units and
    /// heroes far off, where they stay.
    /// </summary>
    private static RemotePlayer StartBattle() {
        // The host commands call GameState.Init with the defense mode and load GameScene, as a
        // player would; eight waits let the load finish.
        Host.Start("MainMenu", 1);
        Run("call GameState.Init Multiplayer_Defense", "call Loader.Load GameScene", "wait 8");
        Assert.Equal("GameScene", Loader.GetActiveScene());
        TestScene.Isolate();
        // Single fails the test unless the battle spawned exactly one remote player.
        return RemotePlayer.instanceList.Single();
    }

    /// <summary>A packet from the other peer, as the host's `packet` command takes it, and the frame that reads it.</summary>
    private static void Receive(byte networkTypeByte, byte[] data) {
        // The packet is the type byte followed by the message, written as hex: type 0x12 with data
        // {0xAB, 0x01} gives "packet 12AB01". The wait lets a frame read it.
        Run("packet " + Convert.ToHexString(new byte[] { networkTypeByte }.Concat(data).ToArray()), "wait 1");
    }

    private static void Receive(Unit.Network_UnitData unitData) {
        Receive(unitData.GetNetworkTypeByte(), unitData.Save());
    }

    private static void Receive(Player.Network_PlayerData playerData) {
        Receive(playerData.GetNetworkTypeByte(), playerData.Save());
    }

    /// <summary>The packets sent while the action runs, as printed: "[send kind] HEX".</summary>
    private static List<string> Sent(System.Action action) {
        // The console is restored in finally, so a failing action does not leave output captured.
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        try {
            action();
        } finally {
            Console.SetOut(console);
        }
        // Only send lines count, and Trim drops any trailing carriage return on a console line.
        return output.ToString().Split('\n').Where(line => line.StartsWith("[send ")).Select(line => line.Trim()).ToList();
    }

    private static Unit SpawnFromPeer(ushort uniqueId, Unit.Type type, Vector3 position) {
        // Spawns the unit at level 2 through a received spawn message, then looks it up by the
        // same id.
        Receive(new Unit.Network_UnitSpawn { uniqueId = uniqueId, position = position, type = type, level = 2 });
        return Unit.GetUnitWithUniqueId(uniqueId);
    }

    private static bool Shown(Transform transform, string path) {
        // activeInHierarchy is false when the object or any of its parents is inactive; a missing
        // child makes Find return null, and the call throws.
        return transform.Find(path).gameObject.activeInHierarchy;
    }

    private static string ScreenLine(string path) {
        return EngineLoop.Screen().Split('\n').FirstOrDefault(line => line.StartsWith(path + "  "));
    }

    [Fact]
    public void UnitMessages_LoadWhatTheySave_AndEachHandlerActsOnItsUnit() {
        RemotePlayer remotePlayer = StartBattle();
        // A spawn received from the peer puts the unit where the peer said, with the peer's type
        // and level.
        Unit unit = SpawnFromPeer(500, Unit.Type.Minion, new Vector3(0, 200));
        Assert.Equal(new Vector3(0, 200), unit.GetPosition());
        Assert.Equal(Unit.Type.Minion, unit.type);
        Assert.Equal(2, new Unit.Network_UnitSpawn(unit).level);

        Receive(new Unit.Network_UnitTeleportTo(unit, new Vector3(20, 200)));
        Assert.Equal(new Vector3(20, 200), unit.GetPosition());
        // A move-to walks rather than jumps: after 15 frames the unit is past 25 but short of 60.
        Receive(new Unit.Network_UnitMoveTo(unit, new Vector3(60, 200)));
        Run("wait 15");
        Assert.InRange(unit.GetPosition().x, 25f, 59f);

        remotePlayer.TeleportTo(new Vector3(0, 150));
        // Target sets the unit's target; target-attack also puts the unit near the given spot and
        // keeps the target.
        Receive(new Unit.Network_UnitTarget(unit, remotePlayer));
        Assert.Same(remotePlayer, unit.GetTarget());
        Receive(new Unit.Network_UnitTargetAttack(unit, remotePlayer, new Vector3(10, 160)));
        Assert.True(Vector3.Distance(new Vector3(10, 160), unit.GetPosition()) < 2f);
        Assert.Same(remotePlayer, unit.GetTarget());

        Unit.Network_UnitFullState fullState = new Unit.Network_UnitFullState(unit);
        fullState.position = new Vector3(-50, 250);
        fullState.lastMoveDir = new Vector3(0, -1);
        // Load reads a message without the first byte of its Save output, and the round trip keeps
        // the position, move-to, last direction and target.
        Unit.Network_UnitFullState loaded = Unit.Network_UnitFullState.Load(fullState.Save()[1..]);
        Assert.Equal((fullState.position, fullState.moveTo, fullState.lastMoveDir, fullState.target), (loaded.position, loaded.moveTo, loaded.lastMoveDir, loaded.target));
        Receive(fullState);
        Assert.True(Vector3.Distance(new Vector3(-50, 250), unit.GetPosition()) < 2f);

        int health = unit.GetHealthButtonList().Count;
        // A player-damage action removes one health button, stun start and stun over set and clear
        // the stun, and the minion skill shows its SpecialAttack child.
        Receive(new Unit.Network_UnitSimpleAction(unit, Unit.Network_UnitSimpleAction.Type.PlayerDamage, new Multiplayer.Network_ExtraData_ITargetable(remotePlayer)));
        Assert.Equal(health - 1, unit.GetHealthButtonList().Count);
        Receive(new Unit.Network_UnitSimpleAction(unit, Unit.Network_UnitSimpleAction.Type.StunStart));
        Assert.True(unit.IsStunned());
        Receive(new Unit.Network_UnitSimpleAction(unit, Unit.Network_UnitSimpleAction.Type.StunOver));
        Assert.False(unit.IsStunned());
        Receive(new Unit.Network_UnitSimpleAction(unit, Unit.Network_UnitSimpleAction.Type.SpecialSkill_Minion_Anim, new Multiplayer.Network_ExtraData_Vector2(new Vector2(1, 0))));
        Assert.True(Shown(unit.transform, "SpecialAttack"));

        Receive(new Unit.Network_UnitDeath(unit));
        Run("wait 2");
        Assert.True(unit.IsDead());
    }

    [Fact]
    public void RemotePlayer_IsSpawnedBesideThePlayer_AndMirrorsWalkDashAndAttacks() {
        RemotePlayer remotePlayer = StartBattle();
        // The remote player starts on the local player's spot and is found under the other side's
        // player id.
        Assert.Equal(Player.instance.GetPosition(), remotePlayer.GetPosition());
        Assert.Same(remotePlayer, GameHandler.GetITargetableWithUniqueId(Multiplayer.GetPlayerUniqueId(false)));

        Receive(new Player.Network_PlayerFullState(new Vector3(-100, -100), new Vector3(1, 0), 0f));
        // With the frame Receive ran, 30 frames pass, and x must grow by one movement-speed value,
        // to the nearest unit. The footsteps sound plays while the player walks.
        Run("wait 29");
        Assert.Equal(-100f + new GameState.PlayerInfo().GetMovementSpeed(), remotePlayer.GetPosition().x, 0);
        Assert.True(remotePlayer.transform.Find("Sound_Footsteps_Hero").GetComponent<AudioSource>().isPlaying);
        // Within 5 units of what the other peer says, the remote player keeps its own position.
        Vector3 position = remotePlayer.GetPosition();
        Receive(new Player.Network_PlayerFullState(position + new Vector3(4, 0), Vector3.zero, 0f));
        Assert.Equal(position, remotePlayer.GetPosition());

        // A dash teleports the player to its end and leaves a ghost sprite at its start, shown at
        // rounded coordinates.
        Receive(new Player.Network_PlayerDash(position, new Vector3(0, -120)));
        Assert.Equal(new Vector3(0, -120), remotePlayer.GetPosition());
        Assert.Contains("pos=(" + Mathf.Round(position.x) + "," + Mathf.Round(position.y) + ")", ScreenLine("PlayerGhost(Clone)/Dash/Sprite"));

        // An attack moves the player to the given spot and shows the slash turned toward the
        // direction: (0, 1) gives 90 degrees.
        Receive(new Player.Network_PlayerAttack(new Vector3(0, 1), new Vector3(0, -110), Player.GamepadButton.X));
        Assert.Equal(new Vector3(0, -110), remotePlayer.GetPosition());
        Assert.True(Shown(remotePlayer.transform, "SwordSlash/SwordSlash"));
        Assert.Equal(90f, remotePlayer.transform.Find("SwordSlash").localEulerAngles.z, 1);

        Unit target = SpawnFromPeer(500, Unit.Type.Minion, new Vector3(-40, -110));
        // Attacking a target at x -40 from x -30 faces (-1, 0), which is 180 degrees; button B
        // shows the counter instead of the plain slash.
        Receive(new Player.Network_PlayerAttackTarget(target, new Vector3(-30, -110), Player.GamepadButton.B));
        Assert.Equal(new Vector3(-30, -110), remotePlayer.GetPosition());
        Assert.True(Shown(remotePlayer.transform, "SwordSlash/Counter"));
        Assert.False(Shown(remotePlayer.transform, "SwordSlash/SwordSlash"));
        Assert.Equal(180f, remotePlayer.transform.Find("SwordSlash").localEulerAngles.z, 1);
    }

    [Fact]
    public void RemotePlayer_CombosRunTheirEffectsOnThisMachine() {
        RemotePlayer remotePlayer = StartBattle();
        // Targets for the combos: a friendly and an enemy each 10 units from the spot where
        // inspire and earthshatter are cast, and a bolt target near the remote player.
        Friendly friendly = (Friendly)GameHandler.SpawnUnit(Unit.Type.FMinion, new Vector3(0, 210), Unit.BehaviourType.DoNothing, 1);
        Unit enemy = GameHandler.SpawnUnit(Unit.Type.Minion, new Vector3(0, 190), Unit.BehaviourType.DoNothing, 1);
        Unit boltTarget = GameHandler.SpawnUnit(Unit.Type.Minion, new Vector3(-60, -200), Unit.BehaviourType.DoNothing, 1);
        Vector3 right = new Vector3(1, 0);

        Receive(new Player.Network_PlayerDamage(70));
        Assert.True(Shown(remotePlayer.transform, "HealthBar"));
        // The damage shows the health bar, and the healing combo hides it again within ten frames.
        Receive(new Player.Network_PlayerCombo(right, new Vector3(-100, -200), Player.Combo.Healing));
        Run("wait 10");
        Assert.False(Shown(remotePlayer.transform, "HealthBar"));

        Receive(new Player.Network_PlayerCombo(right, new Vector3(-100, -200), Player.Combo.Shield));
        Run("wait 10");
        Assert.NotNull(ScreenLine("Combo_Shield(Clone)/Sprite"));
        // The shield appears 30 units along the facing from where the combo was cast: -100 plus 30
        // gives x -70.
        Assert.Contains("pos=(-70,-200)", ScreenLine("Combo_Shield(Clone)/Sprite"));

        int boltTargetHealth = boltTarget.GetHealthButtonList().Count;
        Receive(new Player.Network_PlayerCombo(right, new Vector3(-100, -200), Player.Combo.Bolt));
        Run("wait 10");
        // The bolt either kills its target or takes at least one of its health buttons.
        Assert.True(boltTarget.IsDead() || boltTarget.GetHealthButtonList().Count < boltTargetHealth);

        UnitSkeleton friendlySkeleton = friendly.transform.Find("Body").GetComponent<UnitSkeleton>();
        float frameRateMod = friendlySkeleton.frameRateMod;
        // Inspire speeds the friendly skeleton's animation to 1.5 times its rate and shows the
        // boost effect on it.
        Receive(new Player.Network_PlayerCombo(right, new Vector3(0, 200), Player.Combo.Inspire));
        Run("wait 10");
        Assert.True(Shown(friendly.transform, "Effect_BoostMinionsFire(Clone)"));
        Assert.Equal(frameRateMod * 1.5f, friendlySkeleton.frameRateMod, 3);

        // Earthshatter stuns the enemy 10 units from where it is cast.
        Receive(new Player.Network_PlayerCombo(right, new Vector3(0, 200), Player.Combo.Earthshatter));
        Run("wait 10");
        Assert.True(enemy.IsStunned());
        Assert.NotNull(ScreenLine("Effect_Earthshatter(Clone)"));

        // SuperSlash starts the effects camera timer and moves the remote player's body to layer
        // 13 at once; 61 frames later, the sword draw sound is on screen.
        Receive(new Player.Network_PlayerCombo(right, new Vector3(0, 200), Player.Combo.SuperSlash));
        Assert.True(GameHandler.effectsCameraTimer > 0f);
        Assert.Equal(13, remotePlayer.transform.Find("Body").gameObject.layer);
        Run("wait 61");
        Assert.NotNull(ScreenLine("Sound_Sword_Draw"));
    }

    [Fact]
    public void RemotePlayer_HitByADrone_WalksAtAQuarterSpeedFor3Seconds() {
        RemotePlayer remotePlayer = StartBattle();
        Receive(new Player.Network_PlayerFullState(new Vector3(-100, -100), Vector3.zero, 0f));
        // The inactive drone serves only as the source of the damage; a drone hit slows the remote
        // player.
        GameObject drone = new GameObject("Drone", typeof(Object_Guided_Drone));
        drone.SetActive(false);
        remotePlayer.Damage(drone.GetComponent<Object_Guided_Drone>(), null);

        // Ninety frames outlast the 3-second slowdown, so the next second of walking is back at
        // full speed.
        Run("wait 90");
        Vector3 position = remotePlayer.GetPosition();
        Receive(new Player.Network_PlayerFullState(position, new Vector3(1, 0), 0f));
        Run("wait 29");
        Assert.Equal(position.x + new GameState.PlayerInfo().GetMovementSpeed(), remotePlayer.GetPosition().x, 0);
    }

    [Fact]
    public void RemotePlayer_IsDamagedDiesRespawnsAndIsStunned_AsThePeerSays() {
        RemotePlayer remotePlayer = StartBattle();
        Receive(new Player.Network_PlayerFullState(new Vector3(-100, -200), Vector3.zero, 0f));

        Receive(new Player.Network_PlayerSimpleAction(Player.Network_PlayerSimpleAction.Type.StunStart));
        Assert.True(Shown(remotePlayer.transform, "Stunned"));
        // The stun shows at once and is over within 35 frames.
        Run("wait 35");
        Assert.False(Shown(remotePlayer.transform, "Stunned"));
        // A second stun within 2.3 s of the first is refused; StunOver ends one at once.
        Receive(new Player.Network_PlayerSimpleAction(Player.Network_PlayerSimpleAction.Type.StunStart));
        Assert.False(Shown(remotePlayer.transform, "Stunned"));
        // Seventy frames after the first stun, which is past 2.3 s at 30 frames a second, the next
        // stun is accepted, and the StunOver that follows ends it.
        Run("wait 35");
        Receive(new Player.Network_PlayerSimpleAction(Player.Network_PlayerSimpleAction.Type.StunStart));
        Receive(new Player.Network_PlayerSimpleAction(Player.Network_PlayerSimpleAction.Type.StunOver));
        Assert.False(Shown(remotePlayer.transform, "Stunned"));

        // Damage of 70 leaves the bar at 0.3 of its width; a second 70 kills the player, empties
        // the bar and counts one death for player two.
        Receive(new Player.Network_PlayerDamage(70));
        Assert.Equal(0.3f, remotePlayer.transform.Find("HealthBar/Bar").localScale.x, 2);
        Assert.False(remotePlayer.IsDead());
        Receive(new Player.Network_PlayerDamage(70));
        Assert.True(remotePlayer.IsDead());
        Assert.Equal(0f, remotePlayer.transform.Find("HealthBar/Bar").localScale.x);
        Assert.Equal(1, GameHandlerLogic_Multiplayer_Defense.playerDeaths_Two);
        // Damage to a dead remote player is ignored, so the death count stays at 1.
        Receive(new Player.Network_PlayerDamage(70));
        Assert.Equal(1, GameHandlerLogic_Multiplayer_Defense.playerDeaths_Two);

        // Respawn revives the player with the health bar hidden.
        Receive(new Player.Network_PlayerSimpleAction(Player.Network_PlayerSimpleAction.Type.Respawn));
        Assert.False(remotePlayer.IsDead());
        Assert.False(Shown(remotePlayer.transform, "HealthBar"));
    }

    [Fact]
    public void RemotePlayer_IsATargetThatLocalUnitsAttack() {
        RemotePlayer remotePlayer = StartBattle();
        Receive(new Player.Network_PlayerFullState(new Vector3(0, -200), Vector3.zero, 0f));
        // A lane minion 30 units away picks the remote player as its target within 60 frames.
        Unit enemy = GameHandler.SpawnUnit(Unit.Type.Minion, new Vector3(30, -200), Unit.BehaviourType.Lane, 1);

        List<string> sent = Sent(() => Run("wait 60"));
        Assert.Same(remotePlayer, enemy.GetTarget());
        // The id part is the enemy's id followed by the remote player's, each written as
        // Save_ByteUShort bytes in hex.
        string id = Convert.ToHexString(MyUtils.Save_ByteUShort(enemy.GetUniqueId())) + Convert.ToHexString(MyUtils.Save_ByteUShort(remotePlayer.GetUniqueId()));
        Assert.Contains("[send k_EP2PSendReliable] 3404" + id, sent);
        Assert.Contains(sent, line => line.StartsWith("[send k_EP2PSendReliable] 3707" + id));
        // Local hits take no health (the other peer sends its damage) but knock it back.
        Assert.NotEqual(new Vector3(0, -200), remotePlayer.GetPosition());
        Assert.False(Shown(remotePlayer.transform, "HealthBar"));
    }

    [Fact]
    public void WithAuthority_AUnitsActionsSendThePacketsTheReceivingSideReads() {
        RemotePlayer remotePlayer = StartBattle();
        Receive(new Player.Network_PlayerFullState(new Vector3(0, -200), Vector3.zero, 0f));
        Unit enemy = null, walker = null;
        List<string> sent = Sent(() => {
            // Spawning, walking and the lane fight all happen while output is captured, so all of
            // their send lines are in the list.
            enemy = GameHandler.SpawnUnit(Unit.Type.Minion, new Vector3(60, -200), Unit.BehaviourType.Lane, 1);
            walker = GameHandler.SpawnUnit(Unit.Type.Minion, new Vector3(0, 600), Unit.BehaviourType.DoNothing, 1);
            walker.MoveTo(new Vector3(0, 700));
            Run("wait 60");
        });
        string id = Convert.ToHexString(MyUtils.Save_ByteUShort(enemy.GetUniqueId()));
        // Each packet is its type's byte, then the message: spawn, target and attack on a target;
        // a unit without a target sends where it walks.
        foreach (string type in new string[] { "3000", "3404", "3707" }) {
            Assert.Contains(sent, line => line.StartsWith("[send k_EP2PSendReliable] " + type + id));
        }
        Assert.Contains(sent, line => line.StartsWith("[send k_EP2PSendReliable] 3505" + Convert.ToHexString(MyUtils.Save_ByteUShort(walker.GetUniqueId()))));

        // Read back as the other peer reads it: the attack puts the unit on its spot, on its target.
        string targetAttack = sent.Last(line => line.StartsWith("[send k_EP2PSendReliable] 3707" + id)).Split(' ')[2];
        // The sent hex is replayed; its bytes after the first two are the message, in the form
        // Load reads it.
        Vector3 attackPosition = Unit.Network_UnitTargetAttack.Load(Convert.FromHexString(targetAttack)[2..]).position;
        // Moving the unit away and clearing its target lets the replay's effect show.
        enemy.TeleportTo(new Vector3(200, 200));
        enemy.SetTargetForced(null);
        Run("packet " + targetAttack, "wait 1");
        Assert.True(Vector3.Distance(attackPosition, enemy.GetPosition()) < 2f);
        Assert.Same(remotePlayer, enemy.GetTarget());

        sent = Sent(() => {
            // Dying through Suicide also sends a reliable packet that carries the unit's id.
            enemy.Suicide();
            Run("wait 2");
        });
        Assert.Contains(sent, line => line.StartsWith("[send k_EP2PSendReliable] 3202" + id));
    }

    [Fact]
    public void Sending_ServerOnlyNeedsAuthority_AndReplayedActionsOrSinglePlaySendNothing() {
        RemotePlayer remotePlayer = StartBattle();
        Unit unit = GameHandler.SpawnUnit(Unit.Type.Minion, new Vector3(0, 200), Unit.BehaviourType.DoNothing, 1);
        string id = Convert.ToHexString(MyUtils.Save_ByteUShort(unit.GetUniqueId()));
        // As a non-host, a forced target is not sent but the stun is, with a trailing 01 byte
        // after the id.
        Multiplayer.isHost = false;
        List<string> sent = Sent(() => {
            unit.SetTargetForced(remotePlayer);
            unit.GetStunned();
            Run("wait 1");
        });
        Assert.Same(remotePlayer, unit.GetTarget());
        Assert.DoesNotContain(sent, line => line.Contains("] 3404" + id));
        Assert.Contains("[send k_EP2PSendReliable] 3303" + id + "01", sent);
        // The player's state repeats every frame: a lost one is followed by the next.
        Assert.Contains(sent, line => line.StartsWith("[send k_EP2PSendUnreliable] 3808"));

        Unit other = GameHandler.SpawnUnit(Unit.Type.Minion, new Vector3(0, 250), Unit.BehaviourType.DoNothing, 1);
        // With IgnoreSendData set, nothing is sent, even for a stun; the flag is set back
        // afterwards so later steps send again.
        Multiplayer_Both.IgnoreSendData = true;
        Assert.Empty(Sent(() => other.GetStunned()));
        Multiplayer_Both.IgnoreSendData = false;

        // A packet of no known type is left aside.
        Receive(0x7F, new byte[] { 1, 2 });

        // Outside a multiplayer mode, the same kind of lane spawn sends nothing.
        GameState.SetGameMode(GameState.GameMode.Campaign);
        Assert.Empty(Sent(() => {
            GameHandler.SpawnUnit(Unit.Type.Minion, new Vector3(0, 300), Unit.BehaviourType.Lane, 1);
            Run("wait 1");
        }));
    }

    [Fact]
    public void TheMultiplayerMenusPlay_StartsANewDefenseBattle() {
        Host.Start("MultiplayerMenu", 1);
        // Return on the multiplayer menu's first entry starts a defense battle directly.
        Run("press Return", "wait 8");
        Assert.Equal("GameScene", Loader.GetActiveScene());
        Assert.True(GameState.IsGameMode_Multiplayer_Defense());
        Assert.Single(RemotePlayer.instanceList);
    }

    [Fact]
    public void ARemoteSuperSlash_KillsTheEnemiesInItsRangeOfThePlayer_ThenTheRemotePlayerCanBeHurtAgain() {
        RemotePlayer remotePlayer = StartBattle();
        Vector3 position = Player.instance.GetPosition();
        SpawnFromPeer(500, Unit.Type.Minion, position + new Vector3(30, 0));
        SpawnFromPeer(501, Unit.Type.Minion, position + new Vector3(0, -30));
        Unit far = SpawnFromPeer(502, Unit.Type.Minion, position + new Vector3(400, 0));

        // A remote SuperSlash cast on the player's spot kills the two units 30 units away, counted
        // as 2 dead enemies, and spares the one 400 away; afterwards, damage lowers the bar to 0.3
        // again.
        Receive(new Player.Network_PlayerCombo(new Vector3(1, 0), remotePlayer.GetPosition(), Player.Combo.SuperSlash));
        Run("wait 30");
        Assert.Contains("text=\"2\"", ScreenLine("Canvas/Window_Info/DeadEnemies"));
        Assert.False(far.IsDead());
        Receive(new Player.Network_PlayerDamage(70));
        Assert.Equal(0.3f, remotePlayer.transform.Find("HealthBar/Bar").localScale.x, 2);
    }

    [Fact]
    public void WithAuthority_EachUnitsFullState_GoesOutNowAndThen_Unreliably() {
        StartBattle();
        Unit unit = GameHandler.SpawnUnit(Unit.Type.Minion, new Vector3(0, 200), Unit.BehaviourType.DoNothing, 1);
        // Giving the unit a destination makes the move-to bytes of its full state known in
        // advance.
        unit.MoveTo(new Vector3(100, 200));
        string id = Convert.ToHexString(MyUtils.Save_ByteUShort(unit.GetUniqueId()));
        // The full state goes out only now and then, so the capture spans 31 frames.
        List<string> sent = Sent(() => Run("wait 31"));
        // Its id, where it is (4 bytes), then where it walks to.
        Assert.Contains(sent, line => System.Text.RegularExpressions.Regex.IsMatch(line, "^\\[send k_EP2PSendUnreliable\\] 3101" + id + "[0-9A-F]{8}" + Convert.ToHexString(MyUtils.Save_BytePos(new Vector3(100, 200)))));
    }

    [Fact]
    public void AWonMultiplayerBattle_GoesBackToTheMultiplayerMenu() {
        StartBattle();
        // The loop runs over a copy, so enemyList may change as the units die. Killing every enemy
        // wins the battle, and 120 frames later the game is back at MultiplayerMenu.
        foreach (Unit unit in Unit.enemyList.ToArray()) unit.Suicide();
        Run("wait 120");
        Assert.Equal("MultiplayerMenu", Loader.GetActiveScene());
    }

}
