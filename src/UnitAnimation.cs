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

    /// <summary>
    /// A looping animation (idle, walk) waits for a running one-shot one (an attack, a combo) to
    /// complete instead of cutting it: the players ask for their idle or walk every frame.
    /// </summary>
    public override void MovementDir(Vector3 dir, UnitAnimType unitAnimType) {
        if (activeUnitAnim != null && !activeUnitAnim.loop && IsActiveAnimType(activeUnitAnim.unitAnimType) && UnitSkeleton.GetUnitAnim(unitAnimType).loop) return;
        base.MovementDir(dir, unitAnimType);
    }

    public void MovementDirForced(Vector3 dir, UnitAnimType unitAnimType) {
        PlayAnimForced(unitAnimType, dir);
    }

}
