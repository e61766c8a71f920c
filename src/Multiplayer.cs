using UnityEngine;

/// <summary>
/// The multiplayer game: one runs in GameState's multiplayer modes, and this machine has authority
/// over the units when it hosts. In single play this machine decides everything. Also the look of
/// the player's multiplayer character, the players' ids and the extra data unit messages carry.
/// </summary>
public static class Multiplayer {

    /// <summary>
    /// There is no lobby: the machine that starts a multiplayer battle hosts it, the other peer joins.
    /// </summary>
    public static bool isHost = true;
    public static ISkeleton multiplayerSkeleton;

    public static bool IsActive() {
        return GameState.IsGameMode_Multiplayer();
    }

    public static bool HasAuthority() {
        return isHost;
    }

    public static bool InactiveOrHasAuthority() {
        return !IsActive() || HasAuthority();
    }

    /// <summary>
    /// The players' ids, the same on both peers: the host's player has the highest id and the
    /// joining player the one below; units, heroes and buildings count theirs up from 1.
    /// </summary>
    public static ushort GetPlayerUniqueId(bool host) {
        return host ? ushort.MaxValue : (ushort)(ushort.MaxValue - 1);
    }

    /// <summary>
    /// Unit health only drops on the peer that decides over the units; the others follow its messages.
    /// </summary>
    public static bool CanDamageUnits() {
        return InactiveOrHasAuthority();
    }

    /// <summary>
    /// Raw bytes appended to a message; the subclasses read them as what they carry.
    /// </summary>
    public class Network_ExtraData {

        public byte[] byteArr;

        public Network_ExtraData(byte[] byteArr) {
            this.byteArr = byteArr;
        }

        public byte[] Save() {
            return byteArr;
        }

        /// <summary>
        /// The bytes of arr from start to its end.
        /// </summary>
        public static Network_ExtraData StoreByteArr_Static(byte[] arr, int start) {
            byte[] byteArr = new byte[Mathf.Max(0, arr.Length - start)];
            System.Array.Copy(arr, start, byteArr, 0, byteArr.Length);
            return new Network_ExtraData(byteArr);
        }
    }

    /// <summary>
    /// A targetable, sent as its unique id (0 for none).
    /// </summary>
    public class Network_ExtraData_ITargetable : Network_ExtraData {

        public ITargetable target;

        public Network_ExtraData_ITargetable(ITargetable target) : base(MyUtils.Save_ByteUShort(target == null ? (ushort)0 : target.GetUniqueId())) {
            this.target = target;
        }

        public Network_ExtraData_ITargetable(Network_ExtraData extraData) : base(extraData.byteArr) {
            target = GameHandler.GetITargetableWithUniqueId(MyUtils.Load_ByteUShort(byteArr, 0));
        }
    }

    public class Network_ExtraData_Vector2 : Network_ExtraData {

        public Vector2 vec;

        public Network_ExtraData_Vector2(Vector2 vec) : base(MyUtils.Save_BytePos(vec)) {
            this.vec = vec;
        }

        public Network_ExtraData_Vector2(Network_ExtraData extraData) : base(extraData.byteArr) {
            vec = MyUtils.Load_BytePos(byteArr, 0);
        }
    }

}
