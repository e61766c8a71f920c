using UnityEngine;

/// <summary>
/// The multiplayer session: whether one runs and whether this peer has authority over the units
/// (the server). In single play it is inactive and this peer decides everything. Also the look of
/// the player's multiplayer character and the extra data that unit messages carry.
/// </summary>
public static class Multiplayer {

    public static bool active;
    public static bool isServer;
    public static ISkeleton multiplayerSkeleton;

    public static bool IsActive() {
        return active;
    }

    public static bool HasAuthority() {
        return isServer;
    }

    public static bool InactiveOrHasAuthority() {
        return !IsActive() || HasAuthority();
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
