using UnityEngine;

/// <summary>
/// An archer's arrow: flies at the target and deals the shooter's damage on arrival.
/// </summary>
public class Object_Arrow : Object_Projectile<Object_Arrow> {

    public static Object_Arrow Spawn(Unit shooter, ITargetable target, int level, Damage_Info damageInfo) {
        return Spawn(GameHandler.pfObject_Arrow, shooter.GetPosition(), target, shooter.IsEnemy(), damageInfo);
    }

}
