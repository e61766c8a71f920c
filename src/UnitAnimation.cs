using UnityEngine;

/// <summary>
/// Animation of the players and of the skeleton previews: the events go to the callbacks set by the owner.
/// </summary>
public class UnitAnimation : UnitAnimation_Base {

    public static UnitAnimType ConvertUnitAnimToUnitAnimType(UnitAnim unitAnim) {
        return unitAnim.unitAnimType;
    }

    /// <summary>
    /// Sets this component's frame rate mod to the value, instead of multiplying it.
    /// </summary>
    public void SetFrameRateMod_DontStack(float frameRateMod) {
        this.frameRateMod = frameRateMod;
    }

    public void MovementDirForced(Vector3 dir, UnitAnimType unitAnimType) {
        PlayAnimForced(unitAnimType, dir);
    }

}
