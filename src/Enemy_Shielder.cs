using UnityEngine;

/// <summary>
/// Enemy shield-bearer, as far as the network replay reaches it.
/// </summary>
public class Enemy_Shielder : Enemy {

    /// <summary>
    /// Client-side mirror of the shielder's skill: it stops and bashes toward the given direction.
    /// </summary>
    public void Multiplayer_SpecialSkill_Anim(Vector3 dir) {
        StopMoving();
        unitAnimation.PlayAnim(UnitAnimType.Shielder_Attack, dir.normalized);
    }

}
