/// <summary>
/// A tower's shot: flies at the target and deals the tower's damage on arrival.
/// </summary>
public class Object_TurretProjectile : Object_Projectile<Object_TurretProjectile> {
}
