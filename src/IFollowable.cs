using UnityEngine;

/// <summary>
/// Something units and heroes can follow around.
/// </summary>
public interface IFollowable {

    Vector3 GetPosition();
    bool IsDead();

}
