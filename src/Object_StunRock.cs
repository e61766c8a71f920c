using UnityEngine;

/// <summary>
/// The enemy minion's rock: flies at the target and stuns it on arrival.
/// </summary>
public class Object_StunRock : Object_Projectile<Object_StunRock> {

    public static Object_StunRock Spawn(Unit thrower, ITargetable target) {
        return Spawn(GameHandler.pfObject_StunRock, thrower.GetPosition(), target, thrower.IsEnemy(), thrower.damageInfo);
    }

    protected override void HitTarget() {
        target.GetStunned();
    }

}
