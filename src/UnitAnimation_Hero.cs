using UnityEngine;

/// <summary>
/// A hero's animation: its events go to the hero, and its walk runs at a rate that follows the hero's speed.
/// </summary>
public class UnitAnimation_Hero : UnitAnimation_Base {

    public Hero hero;
    private float walkFrameRateModModifier = 1f;

    public void SetWalkFrameRateModModifier(float walkFrameRateModModifier) {
        this.walkFrameRateModModifier = walkFrameRateModModifier;
    }

    /// <summary>
    /// Turns the running animation toward dir and sets its speed; another animation is left as it is.
    /// </summary>
    public void UpdateAnimDir(UnitAnimType unitAnimType, Vector3 dir, float speed) {
        if (IsActiveAnimType(unitAnimType)) {
            SetDir(dir);
            animSpeed = speed;
        }
    }

    protected override float GetFrameRate() {
        if (activeUnitAnim.unitAnimType == UnitAnimType.Hero_Walk) {
            return base.GetFrameRate() * walkFrameRateModModifier;
        }
        return base.GetFrameRate();
    }

    protected override void OnAnimTrigger(string trigger) {
        hero.OnAnimTrigger(trigger);
    }

    protected override void OnAnimComplete(UnitAnim unitAnim) {
        hero.OnAnimComplete(unitAnim.unitAnimType);
    }

}
