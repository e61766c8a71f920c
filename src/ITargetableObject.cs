using UnityEngine;

/// <summary>
/// A damage source that is not a unit, such as a projectile.
/// </summary>
public interface ITargetableObject {

    Vector3 GetPosition();

}
