using System.Collections.Generic;

/// <summary>
/// Sends the game's messages to the other peer, whichever side this peer is. Nothing is sent in
/// single play or while IgnoreSendData is set (a received action being replayed); the messages go
/// to outgoingQueue, which the network transport empties.
/// </summary>
public static class Multiplayer_Both {

    public static bool IgnoreSendData;
    public static Queue<byte[]> outgoingQueue = new Queue<byte[]>();

    public static void Send_UnitData(Unit.Network_UnitData unitData) {
        if (CanSend()) outgoingQueue.Enqueue(unitData.Save());
    }

    /// <summary>
    /// Only the peer with authority over the units sends these.
    /// </summary>
    public static void Send_UnitData_ServerOnly(Unit.Network_UnitData unitData) {
        if (CanSend() && Multiplayer.HasAuthority()) outgoingQueue.Enqueue(unitData.Save());
    }

    public static void Send_PlayerData(Player.Network_PlayerData playerData) {
        if (CanSend()) outgoingQueue.Enqueue(playerData.Save());
    }

    private static bool CanSend() {
        return !IgnoreSendData && Multiplayer.IsActive();
    }

}
