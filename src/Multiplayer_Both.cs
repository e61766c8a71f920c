using Steamworks;

/// <summary>
/// The game's messages between the two peers, whichever side this peer is. A packet is the data's
/// network type byte ('0' to '7' unit data, '8' to '>' player data) followed by its Save() bytes.
/// Nothing is sent in single play or while IgnoreSendData is set (a received action being replayed).
/// </summary>
public static class Multiplayer_Both {

    public static bool IgnoreSendData;

    /// <summary>
    /// The other peer, known from the packets it sends.
    /// </summary>
    private static CSteamID peer;

    public static void Send_UnitData(Unit.Network_UnitData unitData) {
        if (CanSend()) Send(unitData.GetNetworkTypeByte(), unitData.Save(), unitData.DoSendAsReliable());
    }

    /// <summary>
    /// Only the peer with authority over the units sends these.
    /// </summary>
    public static void Send_UnitData_ServerOnly(Unit.Network_UnitData unitData) {
        if (Multiplayer.HasAuthority()) Send_UnitData(unitData);
    }

    public static void Send_PlayerData(Player.Network_PlayerData playerData) {
        if (CanSend()) Send(playerData.GetNetworkTypeByte(), playerData.Save(), playerData.DoSendAsReliable());
    }

    private static bool CanSend() {
        return !IgnoreSendData && Multiplayer.IsActive();
    }

    private static void Send(byte networkTypeByte, byte[] data, bool reliable) {
        byte[] packet = new byte[data.Length + 1];
        packet[0] = networkTypeByte;
        data.CopyTo(packet, 1);
        SteamNetworking.SendP2PPacket(peer, packet, (uint)packet.Length, reliable ? EP2PSend.k_EP2PSendReliable : EP2PSend.k_EP2PSendUnreliable);
    }

    /// <summary>
    /// Each frame of a multiplayer battle: hands every packet the other peer sent to its handler,
    /// unit data to Unit's, player data to the remote player's.
    /// </summary>
    public static void ReceivePackets() {
        while (SteamNetworking.IsP2PPacketAvailable(out uint packetSize)) {
            byte[] packet = new byte[packetSize];
            SteamNetworking.ReadP2PPacket(packet, packetSize, out packetSize, out peer);
            Receive(packet);
        }
    }

    private static void Receive(byte[] packet) {
        // Load reads what follows the data's own type byte.
        byte[] data = packet[2..];
        RemotePlayer remotePlayer = RemotePlayer.GetInstanceWithUniqueId(Multiplayer.GetPlayerUniqueId(!Multiplayer.HasAuthority()));
        switch (packet[0] - '0') {
            case (int)Unit.Network_UnitData_Type.Spawn:         Unit.SetUnitSpawn(Unit.Network_UnitSpawn.Load(data)); break;
            case (int)Unit.Network_UnitData_Type.FullState:     Unit.SetUnitFullState(Unit.Network_UnitFullState.Load(data)); break;
            case (int)Unit.Network_UnitData_Type.Death:         Unit.SetUnitDeath(Unit.Network_UnitDeath.Load(data)); break;
            case (int)Unit.Network_UnitData_Type.SimpleAction:  Unit.SetUnitSimpleAction(Unit.Network_UnitSimpleAction.Load(data)); break;
            case (int)Unit.Network_UnitData_Type.Target:        Unit.SetUnitTarget(Unit.Network_UnitTarget.Load(data)); break;
            case (int)Unit.Network_UnitData_Type.MoveTo:        Unit.SetUnitMoveTo(Unit.Network_UnitMoveTo.Load(data)); break;
            case (int)Unit.Network_UnitData_Type.TeleportTo:    Unit.SetUnitTeleportTo(Unit.Network_UnitTeleportTo.Load(data)); break;
            case (int)Unit.Network_UnitData_Type.TargetAttack:  Unit.SetUnitTargetAttack(Unit.Network_UnitTargetAttack.Load(data)); break;
            case (int)Player.Network_PlayerData_Type.FullState:     remotePlayer.SetNetworkPlayerFullState(Player.Network_PlayerFullState.Load(data)); break;
            case (int)Player.Network_PlayerData_Type.Dash:          remotePlayer.SetNetworkPlayerDash(Player.Network_PlayerDash.Load(data)); break;
            case (int)Player.Network_PlayerData_Type.Attack:        remotePlayer.SetNetworkPlayerAttack(Player.Network_PlayerAttack.Load(data)); break;
            case (int)Player.Network_PlayerData_Type.AttackTarget:  remotePlayer.SetNetworkPlayerAttackTarget(Player.Network_PlayerAttackTarget.Load(data)); break;
            case (int)Player.Network_PlayerData_Type.Combo:         remotePlayer.SetNetworkPlayerCombo(Player.Network_PlayerCombo.Load(data)); break;
            case (int)Player.Network_PlayerData_Type.Damage:        remotePlayer.SetNetworkPlayerDamage(Player.Network_PlayerDamage.Load(data)); break;
            case (int)Player.Network_PlayerData_Type.SimpleAction:  remotePlayer.SetNetworkPlayerSimpleAction(Player.Network_PlayerSimpleAction.Load(data)); break;
            default: UnityEngine.Debug.LogWarning("Unknown packet type: " + packet[0]); break;
        }
    }

}
