// Stand-in for Steamworks.NET's P2P networking: an in-memory queue. What the game sends is printed;
// packets from the other peer come from the host (its `packet` command), since the peer is not rebuilt.
using System;
using System.Collections.Generic;

namespace Steamworks {

    public struct CSteamID {
        public ulong m_SteamID;
        public CSteamID(ulong id) { m_SteamID = id; }
    }

    public enum EP2PSend {
        k_EP2PSendUnreliable = 0,
        k_EP2PSendReliable = 2,
    }

    public static class SteamNetworking {

        /// <summary>The other peer's id, the sender of every packet the host feeds.</summary>
        public static CSteamID remotePeer = new CSteamID(2);
        private static readonly Queue<byte[]> incoming = new Queue<byte[]>();

        public static bool SendP2PPacket(CSteamID steamIDRemote, byte[] pubData, uint cubData, EP2PSend eP2PSendType, int nChannel = 0) {
            Console.WriteLine("[send " + eP2PSendType + "] " + Convert.ToHexString(pubData, 0, (int)cubData));
            return true;
        }

        public static bool IsP2PPacketAvailable(out uint pcubMsgSize, int nChannel = 0) {
            pcubMsgSize = incoming.Count > 0 ? (uint)incoming.Peek().Length : 0;
            return incoming.Count > 0;
        }

        public static bool ReadP2PPacket(byte[] pubDest, uint cubDest, out uint pcubMsgSize, out CSteamID psteamIDRemote, int nChannel = 0) {
            psteamIDRemote = remotePeer;
            pcubMsgSize = 0;
            if (incoming.Count == 0 || incoming.Peek().Length > cubDest) return false;
            byte[] packet = incoming.Dequeue();
            Array.Copy(packet, pubDest, packet.Length);
            pcubMsgSize = (uint)packet.Length;
            return true;
        }

        /// <summary>The host's hook: a packet that the other peer sent, read by the next ReadP2PPacket.</summary>
        public static void ReceiveFromPeer(byte[] packet) {
            incoming.Enqueue(packet);
        }

        /// <summary>The host's hook: drops what is queued.</summary>
        public static void Clear() {
            incoming.Clear();
        }
    }

}
