// Stand-in for the knight part art: the catalogue of part names and pools is real, the part pixels are blank.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The catalogue of knight parts. Helmet, body, weapon and secondary each have 16 entries: indices 0–7
/// are the enemy pool and 8–15 the player's. Head, hand and foot have one entry; there are two full
/// knights per side and nine skin colours.
/// </summary>
public static class GameSettings {

    /// <summary>
    /// The Right and Up views of helmet, body and head are read from the Down view's list by
    /// GetList, so one index names the same part in every view.
    /// </summary>
    public enum SpriteType {
        Helmet_Down,
        Helmet_Right,
        Helmet_Up,
        Head_Down,
        Head_Right,
        Head_Up,
        Body_Down,
        Body_Right,
        Body_Up,
        Hand,
        Foot,
        Weapon,
        Secondary,
        FullKnight,
    }

    /// <summary>
    /// Each catalogue entry is one of these; isEnemy decides which pool GetPossibleIndexes puts it
    /// in, and useCount rises only through IncreaseUseCount.
    /// </summary>
    public class SpriteStruct {
        public string spriteName;
        public bool isEnemy;
        public bool isWorkshop;
        public int useCount;

        public SpriteStruct(string spriteName, bool isEnemy) {
            this.spriteName = spriteName;
            this.isEnemy = isEnemy;
        }

        public bool IsWorkshop() {
            return isWorkshop;
        }

        public string GetSpriteName() {
            return spriteName;
        }
    }

    /// <summary>
    /// Bounds CheckSkinColor and the wrap of the skin colour steps: with 9 colours, next of 8 is 0
    /// and previous of 0 is 8.
    /// </summary>
    private const int skinColorCount = 9;
    private const int partsPerSide = 8;
    private const int fullKnightsPerSide = 2;

    /// <summary>
    /// The catalogue is built on the first GetList call and then shared by every caller, so
    /// useCount totals add up across the whole program; blankArrBySize holds one array per edge
    /// length.
    /// </summary>
    private static Dictionary<SpriteType, List<SpriteStruct>> spriteDic;
    private static Dictionary<int, Color[]> blankArrBySize = new Dictionary<int, Color[]>();

    /// <summary>
    /// Builds all eight lists on first use, e.g. Helmet_0 to Helmet_15 and FullKnight_0 to
    /// FullKnight_3. Head, hand and foot hold one entry marked as the player's, so their enemy pool
    /// is empty.
    /// </summary>
    private static List<SpriteStruct> GetList(SpriteType spriteType) {
        if (spriteDic == null) {
            spriteDic = new Dictionary<SpriteType, List<SpriteStruct>>();
            spriteDic[SpriteType.Helmet_Down] = CreateList("Helmet", partsPerSide);
            spriteDic[SpriteType.Body_Down] = CreateList("Body", partsPerSide);
            spriteDic[SpriteType.Weapon] = CreateList("Weapon", partsPerSide);
            spriteDic[SpriteType.Secondary] = CreateList("Secondary", partsPerSide);
            spriteDic[SpriteType.FullKnight] = CreateList("FullKnight", fullKnightsPerSide);
            spriteDic[SpriteType.Head_Down] = new List<SpriteStruct> { new SpriteStruct("Head_0", false) };
            spriteDic[SpriteType.Hand] = new List<SpriteStruct> { new SpriteStruct("Hand_0", false) };
            spriteDic[SpriteType.Foot] = new List<SpriteStruct> { new SpriteStruct("Foot_0", false) };
        }
        // The right and up views share the entries of the down view.
        switch (spriteType) {
            case SpriteType.Helmet_Right: case SpriteType.Helmet_Up: spriteType = SpriteType.Helmet_Down; break;
            case SpriteType.Body_Right: case SpriteType.Body_Up: spriteType = SpriteType.Body_Down; break;
            case SpriteType.Head_Right: case SpriteType.Head_Up: spriteType = SpriteType.Head_Down; break;
        }
        // After the remap every SpriteType value lands on one of the eight keys built above, so
        // this lookup finds a list.
        return spriteDic[spriteType];
    }

    /// <summary>
    /// perSide enemy entries followed by perSide player entries.
    /// </summary>
    private static List<SpriteStruct> CreateList(string name, int perSide) {
        // Each name's number is its index, e.g. perSide 2 gives _0 and _1 for the enemy and _2 and
        // _3 for the player.
        List<SpriteStruct> list = new List<SpriteStruct>();
        for (int i = 0; i < perSide * 2; i++) {
            list.Add(new SpriteStruct(name + "_" + i, i < perSide));
        }
        return list;
    }

    private static Color[] GetBlankArr(int size) {
        // One size*size array is made per edge length and that same instance is returned on later
        // calls, e.g. 256 gives 65,536 colours; anything a caller writes into it is seen by later
        // callers of that size.
        if (!blankArrBySize.ContainsKey(size)) blankArrBySize[size] = new Color[size * size];
        return blankArrBySize[size];
    }

    /// <summary>
    /// Picks which cached array GetColorArr returns; a FullKnight array holds 1024*1024 = 1,048,576
    /// colours.
    /// </summary>
    private static int GetPixelSize(SpriteType spriteType) {
        switch (spriteType) {
            case SpriteType.Head_Down: case SpriteType.Head_Right: case SpriteType.Head_Up:
            case SpriteType.Hand: case SpriteType.Foot:
                return 128;
            case SpriteType.FullKnight:
                return 1024;
            default:
                return 256;
        }
    }

    /// <summary>
    /// The pixels of a part (blank); an index outside the catalogue throws.
    /// </summary>
    public static Color[] GetColorArr(SpriteType spriteType, int index) {
        // The index is checked against the remapped list, so Helmet_Up accepts 0 to 15 just like
        // Helmet_Down.
        if (index < 0 || index >= GetList(spriteType).Count) throw new System.ArgumentOutOfRangeException("index");
        return GetBlankArr(GetPixelSize(spriteType));
    }

    public static Color[] GetColorArr(SpriteType spriteType, int headIndex, int skinColorIndex, int eyesIndex) {
        // The skin colour is checked before the part index, so a bad skin colour throws even when
        // the index is valid.
        CheckSkinColor(skinColorIndex);
        return GetColorArr(spriteType, headIndex);
    }

    public static Color[] GetColorArr(SpriteType spriteType, int handIndex, int skinColorIndex, bool usingGloves) {
        CheckSkinColor(skinColorIndex);
        return GetColorArr(spriteType, handIndex);
    }

    public static Color[] GetColorArr(SpriteType spriteType, string spriteName) {
        int index = GetList(spriteType).FindIndex(s => s.spriteName == spriteName);
        // Unlike GetIndexFromName, an unknown name throws here instead of falling back to entry 0.
        if (index < 0) throw new KeyNotFoundException(spriteName);
        return GetColorArr(spriteType, index);
    }

    private static void CheckSkinColor(int skinColorIndex) {
        if (skinColorIndex < 0 || skinColorIndex >= skinColorCount) throw new System.ArgumentOutOfRangeException("skinColorIndex");
    }

    public static void IncreaseUseCount(SpriteType spriteType, int index) {
        GetList(spriteType)[index].useCount++;
    }

    public static void IncreaseUseCount(SpriteType spriteType, string spriteName) {
        // The name goes through GetIndexFromName, so an unknown name counts against entry 0.
        IncreaseUseCount(spriteType, GetIndexFromName(spriteName, spriteType));
    }

    /// <summary>
    /// The indices of the enemy's or the player's pool.
    /// </summary>
    public static List<int> GetPossibleIndexes(SpriteType spriteType, bool isEnemy = false) {
        // Returns catalogue indices in ascending order: Helmet gives 0 to 7 for the enemy and 8 to
        // 15 for the player.
        List<int> indexes = new List<int>();
        List<SpriteStruct> list = GetList(spriteType);
        for (int i = 0; i < list.Count; i++) {
            if (list[i].isEnemy == isEnemy) indexes.Add(i);
        }
        return indexes;
    }

    public static int GetCurrentIndexInPossibleIndexes(SpriteType spriteType, int index, bool isEnemy = false) {
        // Gives the position inside the pool, or -1 when the index is outside it; e.g. Helmet
        // index 10 in the player pool gives 2.
        return GetPossibleIndexes(spriteType, isEnemy).IndexOf(index);
    }

    public static int GetCurrentIndexInPossibleIndexes(SpriteType spriteType, string spriteName, bool isEnemy = false) {
        return GetCurrentIndexInPossibleIndexes(spriteType, GetIndexFromName(spriteName, spriteType), isEnemy);
    }

    public static int GetRandomIndex(SpriteType spriteType, bool isEnemy) {
        List<int> indexes = GetPossibleIndexes(spriteType, isEnemy);
        // Random.Range's integer upper bound is exclusive, so every pool entry can be drawn; an
        // empty pool throws.
        return indexes[Random.Range(0, indexes.Count)];
    }

    /// <summary>
    /// The next index of the pool, wrapping; an index outside the pool gives the first.
    /// </summary>
    public static int GetNextIndex(SpriteType spriteType, int index, bool isEnemy) {
        List<int> indexes = GetPossibleIndexes(spriteType, isEnemy);
        // Player Helmet 15 is at position 7, and (7+1)%8 = 0 gives 8. An enemy index such as 3 is
        // at -1, so the result is position 0, also 8.
        return indexes[(indexes.IndexOf(index) + 1) % indexes.Count];
    }

    /// <summary>
    /// The previous index of the pool, wrapping; an index outside the pool gives the last.
    /// </summary>
    public static int GetPrevIndex(SpriteType spriteType, int index, bool isEnemy) {
        List<int> indexes = GetPossibleIndexes(spriteType, isEnemy);
        int position = indexes.IndexOf(index);
        // A position of 0 or -1 becomes Count-1, so player Helmet 8 steps back to 15.
        return indexes[(position <= 0 ? indexes.Count : position) - 1];
    }

    public static int GetRandomIndex_SkinColor() {
        return Random.Range(0, skinColorCount);
    }

    public static int GetNextIndex_SkinColor(int skinColorIndex) {
        return (skinColorIndex + 1) % skinColorCount;
    }

    public static int GetPrevIndex_SkinColor(int skinColorIndex) {
        // Adding skinColorCount before % keeps 0 from giving -1, because C#'s % keeps the sign of
        // a negative left side.
        return (skinColorIndex - 1 + skinColorCount) % skinColorCount;
    }

    /// <summary>
    /// A name missing from the catalogue (a sprite no longer there) gives index 0.
    /// </summary>
    public static int GetIndexFromName(string spriteName, SpriteType spriteType) {
        // FindIndex gives -1 on a miss, and the clamp turns it into 0. In the multi-entry lists
        // that is the enemy pool's first entry, e.g. Helmet_0.
        return Mathf.Max(0, GetList(spriteType).FindIndex(s => s.spriteName == spriteName));
    }

    public static string GetNameFromIndex(int index, SpriteType spriteType) {
        return GetList(spriteType)[index].spriteName;
    }

    public static SpriteStruct GetSpriteStructFromIndex(int index, SpriteType spriteType) {
        return GetList(spriteType)[index];
    }

    public static bool HasFullKnights() {
        // Only the player's pool is counted; with two full knights per side this is true.
        return GetPossibleIndexes(SpriteType.FullKnight, false).Count > 0;
    }

    public static bool HasFullKnightsToSpawn(bool isEnemy) {
        return GetPossibleIndexes(SpriteType.FullKnight, isEnemy).Count > 0;
    }

    public static string GetDefaultFullKnight() {
        // The player pool's first full knight, FullKnight_2.
        return GetNameFromIndex(GetPossibleIndexes(SpriteType.FullKnight, false)[0], SpriteType.FullKnight);
    }

    public static string GetRandomFullKnightAvailableToSpawn(bool isEnemy) {
        return GetNameFromIndex(GetRandomIndex(SpriteType.FullKnight, isEnemy), SpriteType.FullKnight);
    }

    public static string GetNextFullKnightSpriteName(string spriteName, bool isEnemy) {
        // The name is turned into an index, stepped within the pool and turned back into a name,
        // e.g. player FullKnight_3 wraps to FullKnight_2. An unknown name becomes index 0, which
        // is outside the player pool, so it also gives FullKnight_2.
        return GetNameFromIndex(GetNextIndex(SpriteType.FullKnight, GetIndexFromName(spriteName, SpriteType.FullKnight), isEnemy), SpriteType.FullKnight);
    }

    public static string GetPrevFullKnightSpriteName(string spriteName, bool isEnemy) {
        return GetNameFromIndex(GetPrevIndex(SpriteType.FullKnight, GetIndexFromName(spriteName, SpriteType.FullKnight), isEnemy), SpriteType.FullKnight);
    }

}
