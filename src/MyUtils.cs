using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Small helpers shared by the game's scripts.
/// </summary>
public static class MyUtils {

    public delegate void DelVoid();
    public delegate void DelVoid_Vector3(Vector3 v);

    public static readonly Vector3 Vector3yDown = new Vector3(0, -1);

    /// <summary>
    /// Colour from 0–255 channels.
    /// </summary>
    public static Color GetColor255(float r, float g, float b, float a) {
        return new Color(r / 255f, g / 255f, b / 255f, a / 255f);
    }

    public static string GetStringFromColor(Color color) {
        System.IFormatProvider inv = System.Globalization.CultureInfo.InvariantCulture;
        return color.r.ToString(inv) + "," + color.g.ToString(inv) + "," + color.b.ToString(inv) + "," + color.a.ToString(inv);
    }

    public static Color GetColorFromString(string s) {
        string[] c = s.Split(',');
        System.IFormatProvider inv = System.Globalization.CultureInfo.InvariantCulture;
        return new Color(float.Parse(c[0], inv), float.Parse(c[1], inv), float.Parse(c[2], inv), float.Parse(c[3], inv));
    }

    /// <summary>
    /// Splits on the whole separator, keeping empty entries.
    /// </summary>
    public static string[] SplitString(string s, string separator) {
        return s.Split(new string[] { separator }, System.StringSplitOptions.None);
    }

    /// <summary>
    /// Grows arr with def until arr[index] exists.
    /// </summary>
    public static void StringArrPushIfIndex(int index, ref string[] arr, string def) {
        int oldLength = arr.Length;
        if (oldLength > index) return;
        System.Array.Resize(ref arr, index + 1);
        for (int i = oldLength; i <= index; i++) arr[i] = def;
    }

    public static T GetEnumFromString<T>(string s) where T : struct {
        return (T)System.Enum.Parse(typeof(T), s);
    }

    public static string Save_List<T>(List<T> list, System.Func<T, string> save, string separator) {
        List<string> saved = new List<string>();
        foreach (T t in list) saved.Add(save(t));
        return string.Join(separator, saved.ToArray());
    }

    public static List<T> Load_List<T>(string s, System.Func<string, T> load, string separator) {
        List<T> list = new List<T>();
        if (s == "") return list;
        foreach (string part in SplitString(s, separator)) list.Add(load(part));
        return list;
    }

    /// <summary>
    /// Fixed point: the value times factor, as a whole number.
    /// </summary>
    public static string Save_Float(float value, float factor) {
        return Mathf.RoundToInt(value * factor) + "";
    }

    public static float Load_Float(string s, float factor) {
        return int.Parse(s) / factor;
    }

    /// <summary>
    /// The position of t in list, -1 for null or missing.
    /// </summary>
    public static int Save_Index<T>(List<T> list, T t) {
        if (t == null) return -1;
        return list.IndexOf(t);
    }

    public static T Load_Index<T>(List<T> list, string s) {
        int index = int.Parse(s);
        if (index < 0 || index >= list.Count) return default(T);
        return list[index];
    }

    /// <summary>
    /// Multiplies the alpha of target by the alpha of mask, pixel by pixel.
    /// </summary>
    public static void MaskColorArrays(Color[] target, Color[] mask) {
        for (int i = 0; i < target.Length; i++) {
            target[i].a *= mask[i].a;
        }
    }

    /// <summary>
    /// Angle in degrees, 0 to 359, counter-clockwise from the right.
    /// </summary>
    public static int GetAngleFromVector(Vector3 dir) {
        float n = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
        if (n < 0) n += 360;
        return Mathf.RoundToInt(n) % 360;
    }

    public static Vector3 GetVectorFromAngle(int angle) {
        float rad = angle * Mathf.Deg2Rad;
        return new Vector3(Mathf.Cos(rad), Mathf.Sin(rad));
    }

    public static Vector3 ApplyRotationToVector(Vector3 vec, float angle) {
        float rad = angle * Mathf.Deg2Rad;
        float cos = Mathf.Cos(rad);
        float sin = Mathf.Sin(rad);
        return new Vector3(vec.x * cos - vec.y * sin, vec.x * sin + vec.y * cos, vec.z);
    }

    public static Vector3 GetRandomDir() {
        return new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f)).normalized;
    }

    /// <summary>
    /// True if targetPos lies within the cone of full width fov degrees around aimDir.
    /// </summary>
    public static bool IsPosInsideFov(Vector3 pos, Vector3 aimDir, Vector3 targetPos, float fov) {
        return Vector3.Angle(aimDir, targetPos - pos) < fov / 2f;
    }

    public static void DestroyChildren(Transform parent) {
        foreach (Transform child in parent) {
            Object.Destroy(child.gameObject);
        }
    }

    public static void SetAllChildrenLayer(Transform parent, int layer) {
        foreach (Transform child in parent) {
            child.gameObject.layer = layer;
            SetAllChildrenLayer(child, layer);
        }
    }

    /// <summary>
    /// A sprite under parent that fades out over time and is then destroyed.
    /// </summary>
    public static void CreateSpriteFadeOut(Transform parent, Vector3 localScale, Vector3 localPosition, Sprite sprite, int sortingOrder, Color color, float time) {
        GameObject gameObject = new GameObject("SpriteFadeOut", typeof(SpriteRenderer));
        gameObject.transform.SetParent(parent, false);
        gameObject.transform.localScale = localScale;
        gameObject.transform.localPosition = localPosition;
        SpriteRenderer spriteRenderer = gameObject.GetComponent<SpriteRenderer>();
        spriteRenderer.sprite = sprite;
        spriteRenderer.sortingOrder = sortingOrder;
        spriteRenderer.color = color;
        float startAlpha = color.a;
        FunctionUpdater.NewFunc(() => {
            if (gameObject == null) return true;
            color.a -= startAlpha / time * Time.deltaTime;
            spriteRenderer.color = color;
            if (color.a <= 0f) {
                Object.Destroy(gameObject);
                return true;
            }
            return false;
        });
    }

    /// <summary>
    /// Grows the object to 1.1 times its size over 0.1 seconds.
    /// </summary>
    public static void LeanTweenBubble(GameObject gameObject) {
        TweenScale(gameObject, 1.1f);
    }

    /// <summary>
    /// Brings the object back to its normal size over 0.1 seconds.
    /// </summary>
    public static void LeanTweenOut(GameObject gameObject) {
        TweenScale(gameObject, 1f);
    }

    private static void TweenScale(GameObject gameObject, float targetScale) {
        float startScale = gameObject.transform.localScale.x;
        float t = 0f;
        FunctionUpdater.NewFunc(() => {
            if (gameObject == null) return true;
            t = Mathf.Min(1f, t + Time.unscaledDeltaTime / .1f);
            float scale = Mathf.Lerp(startScale, targetScale, t);
            gameObject.transform.localScale = new Vector3(scale, scale, 1f);
            return t >= 1f;
        }, "Tween" + gameObject.GetInstanceID(), true);
    }

    public static byte[] Save_ByteUShort(ushort value) {
        return System.BitConverter.GetBytes(value);
    }

    public static ushort Load_ByteUShort(byte[] byteArr, int index) {
        return System.BitConverter.ToUInt16(byteArr, index);
    }

    /// <summary>
    /// x and y in tenths of a unit, two bytes each; z is not kept.
    /// </summary>
    public static byte[] Save_BytePos(Vector3 pos) {
        byte[] bytes = new byte[4];
        System.BitConverter.GetBytes((short)Mathf.RoundToInt(pos.x * 10f)).CopyTo(bytes, 0);
        System.BitConverter.GetBytes((short)Mathf.RoundToInt(pos.y * 10f)).CopyTo(bytes, 2);
        return bytes;
    }

    public static Vector3 Load_BytePos(byte[] byteArr, int index) {
        return new Vector3(System.BitConverter.ToInt16(byteArr, index) / 10f, System.BitConverter.ToInt16(byteArr, index + 2) / 10f);
    }

    /// <summary>
    /// x and y of a direction in hundredths, one byte each.
    /// </summary>
    public static byte[] Save_ByteDir(Vector3 dir) {
        return new byte[] { (byte)(sbyte)Mathf.RoundToInt(dir.x * 100f), (byte)(sbyte)Mathf.RoundToInt(dir.y * 100f) };
    }

    public static Vector3 Load_ByteDir(byte[] byteArr, int index) {
        return new Vector3((sbyte)byteArr[index] / 100f, (sbyte)byteArr[index + 1] / 100f);
    }

}
