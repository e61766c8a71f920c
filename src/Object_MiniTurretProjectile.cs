/// <summary>
/// A mini turret's shot: flies at the target and deals the turret's damage on arrival.
/// </summary>
public class Object_MiniTurretProjectile : Object_Projectile<Object_MiniTurretProjectile> {
}
