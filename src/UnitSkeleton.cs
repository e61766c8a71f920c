// Stand-in for the skeleton mesh that draws a body from its sprite tiles: keeps the animation table, the animation shown and its frame rate; draws nothing.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The body of a unit, hero or player, on the child "Body". Its frame rate mod scales every animation
/// played on it, and a disabled skeleton holds its frame.
/// </summary>
public class UnitSkeleton : MonoBehaviour {

    private static Dictionary<UnitAnimType, UnitAnim> unitAnimDic;

    public float frameRateMod = 1f;
    private Sprite_Tiles spriteTiles;
    private UnitAnim activeUnitAnim;
    private bool swordAttackFirst;

    /// <summary>
    /// Loads the animation table once: lengths in seconds, loops, and the triggers the game code waits for.
    /// </summary>
    public static void Init_Static() {
        if (unitAnimDic != null) {
            return;
        }
        unitAnimDic = new Dictionary<UnitAnimType, UnitAnim>();
        foreach (UnitAnimType loopAnim in new UnitAnimType[] { UnitAnimType.Idle, UnitAnimType.Victory, UnitAnimType.Arrow_Idle, UnitAnimType.Arrow_Victory,
                UnitAnimType.Minion_Victory, UnitAnimType.Shielder_Idle, UnitAnimType.Shielder_Victory, UnitAnimType.Hero_Idle }) {
            Add(loopAnim, .8f, true);
        }
        foreach (UnitAnimType walkAnim in new UnitAnimType[] { UnitAnimType.Walk, UnitAnimType.Arrow_Walk, UnitAnimType.Shielder_Walk, UnitAnimType.Hero_Walk }) {
            Add(walkAnim, .6f, true);
        }
        Add(UnitAnimType.Attack, .5f, false, "ATTACK_IMMINENT", 0f, "SWORD_HIT", .6f);
        Add(UnitAnimType.Minion_Attack, .5f, false, "ATTACK_IMMINENT", 0f, "SWORD_HIT", .6f);
        Add(UnitAnimType.Arrow_Attack, .6f, false, "ATTACK_IMMINENT", 0f, "FIRE_ARROW", .7f);
        Add(UnitAnimType.Minion_Skill_StunRock, .8f, false, "THROW_STUNROCK", .6f);
        Add(UnitAnimType.Shielder_Attack, .6f, false, "SHIELD_BASH_HIT", .6f);
        Add(UnitAnimType.Sword, .25f, false, "SWORD_SLASH", .3f);
        Add(UnitAnimType.Counter, .4f, false);
        Add(UnitAnimType.Hero_Sword, .5f, false, "SWORD_HIT", .6f);
        Add(UnitAnimType.Hero_Intro, 2f, false);
        Add(UnitAnimType.ComboSpike, .5f, false, "COMBO_SPIKE", .5f);
        Add(UnitAnimType.ComboShield, .5f, false, "COMBO_SHIELD", .5f);
        Add(UnitAnimType.ComboEarthshatter, .6f, false, "COMBO_EARTHSHATTER", .6f);
        Add(UnitAnimType.ComboWhirlwind, .6f, false, "COMBO_WHIRLWIND_DOWN", .1f, "COMBO_WHIRLWIND_RIGHT", .35f, "COMBO_WHIRLWIND_UP", .6f, "COMBO_WHIRLWIND_LEFT", .85f);
        Add(UnitAnimType.ComboHeal, .5f, false, "COMBO_HEAL", .5f);
        Add(UnitAnimType.ComboRefresh, .5f, false, "COMBO_REFRESH", .5f);
        Add(UnitAnimType.ComboSuperSelf, .6f, false, "COMBO_SUPERSELF", .5f);
        Add(UnitAnimType.ComboBolt, .5f, false, "COMBO_BOLT", .5f);
        Add(UnitAnimType.ComboBoostMinions, .6f, false, "COMBO_BOOSTMINIONS", .5f);
        Add(UnitAnimType.ComboFlurry, 1f, false);
        Add(UnitAnimType.ComboSuperSlashStart, .5f, false, "COMBO_SUPERSLASH_START", .5f);
        Add(UnitAnimType.ComboSuperSlashSlide, .3f, false);
        Add(UnitAnimType.ComboSuperSlashEnd, .5f, false);
    }

    /// <summary>
    /// triggerTimes alternates a trigger name and the fraction of the length it fires at.
    /// </summary>
    private static void Add(UnitAnimType unitAnimType, float duration, bool loop, params object[] triggerTimes) {
        string[] triggers = new string[triggerTimes.Length / 2];
        float[] times = new float[triggerTimes.Length / 2];
        for (int i = 0; i < triggers.Length; i++) {
            triggers[i] = (string)triggerTimes[i * 2];
            times[i] = (float)triggerTimes[i * 2 + 1];
        }
        unitAnimDic[unitAnimType] = new UnitAnim(unitAnimType, duration, loop, triggers, times);
    }

    /// <summary>
    /// An animation missing from the table plays for half a second without triggers.
    /// </summary>
    public static UnitAnim GetUnitAnim(UnitAnimType unitAnimType) {
        Init_Static();
        if (!unitAnimDic.TryGetValue(unitAnimType, out UnitAnim unitAnim)) {
            unitAnim = new UnitAnim(unitAnimType, .5f, false, new string[0], new float[0]);
        }
        return unitAnim;
    }

    public static bool IsComboAnim(UnitAnimType unitAnimType) {
        return unitAnimType.ToString().StartsWith("Combo");
    }

    public void Init(Sprite_Tiles spriteTiles, float frameRateMod = 1f) {
        this.spriteTiles = spriteTiles;
        this.frameRateMod = frameRateMod;
    }

    public void SetFrameRateMod(float frameRateMod) {
        this.frameRateMod = frameRateMod;
    }

    /// <summary>
    /// Shows a new animation; each new sword swing uses the other of the two swing frames.
    /// </summary>
    public void SetActiveUnitAnim(UnitAnim unitAnim) {
        activeUnitAnim = unitAnim;
        if (unitAnim.unitAnimType == UnitAnimType.Sword) {
            swordAttackFirst = !swordAttackFirst;
        }
    }

    public UnitAnim GetActiveUnitAnim() {
        return activeUnitAnim;
    }

    public bool IsSwordAttackFirst() {
        return swordAttackFirst;
    }

}
