// Stand-in for the scene's art holder: blank sprites, plain materials and a blank body mask; draws nothing.
using UnityEngine;

/// <summary>
/// The shared sprites, materials and prefabs of a scene. The prefab fields are set by the scene builder.
/// </summary>
public class SpriteHolder : MonoBehaviour {

    /// <summary>
    /// Awake sets this, so it points at the holder that woke last.
    /// </summary>
    public static SpriteHolder instance;

    public Texture2D overmapTexture_BodyMask;

    public Sprite s_White;
    public Sprite s_Circle;
    public Sprite s_KeyboardSquare;
    public Sprite s_GamepadButton_XY;
    public Sprite keyboardXY;

    public Material m_Minimap_Purple;
    public Material m_Minimap_Cyan;
    public Material m_AttackAngleFriendly;

    public Transform t_pfCombo_Shield;
    public Transform t_pfEffect_BoostMinionsCircle;
    public Transform t_pfEffect_BoostMinionsFire;
    public Transform t_pfEffect_Earthshatter;

    private void Awake() {
        instance = this;
        // A blank 256 by 256 texture made in code, not loaded from Resources.
        overmapTexture_BodyMask = new Texture2D(256, 256);
        overmapTexture_BodyMask.name = "overmapTexture_BodyMask";
        // Resources.Load returns null for a missing path, so any of these sprite fields may stay
        // null.
        s_White = Resources.Load<Sprite>("Sprites/s_White");
        s_Circle = Resources.Load<Sprite>("Sprites/s_Circle");
        s_KeyboardSquare = Resources.Load<Sprite>("Sprites/s_KeyboardSquare");
        s_GamepadButton_XY = Resources.Load<Sprite>("Sprites/s_GamepadButton_XY");
        keyboardXY = Resources.Load<Sprite>("Sprites/keyboardXY");
        m_Minimap_Purple = CreateMaterial("m_Minimap_Purple", new Color(.5f, 0f, .5f));
        m_Minimap_Cyan = CreateMaterial("m_Minimap_Cyan", new Color(0f, 1f, 1f));
        m_AttackAngleFriendly = CreateMaterial("m_AttackAngleFriendly", new Color(1f, 1f, 1f));
    }

    /// <summary>
    /// Each call makes a new material on the "Sprites/Default" shader tinted by color, so every
    /// Awake creates three new materials.
    /// </summary>
    private static Material CreateMaterial(string name, Color color) {
        Material material = new Material(Shader.Find("Sprites/Default"));
        material.name = name;
        material.color = color;
        return material;
    }

    /// <summary>
    /// The path is "Sprites/ActionInfo_" plus the enum value's name. It loads again on every call,
    /// with no caching.
    /// </summary>
    public static Sprite GetSprite(Hero_ActionInfo.Type actionInfoType) {
        return Resources.Load<Sprite>("Sprites/ActionInfo_" + actionInfoType);
    }

}
