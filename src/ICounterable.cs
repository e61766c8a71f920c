using UnityEngine;

/// <summary>
/// An attacker the player can counter: the counter picks the highest priority one within its distance.
/// </summary>
public interface ICounterable {

    Vector3 GetPosition();
    bool IsDead();
    bool CanBeCountered();
    float GetMaxCounterDistance();
    int GetCounterPriority();
    void GetCountered();

}
