using UnityEngine;

/// <summary>
/// Something on the map that leads an army: the player, a remote player, a node, a hero.
/// </summary>
public interface IArmyHolder {

    Army GetArmy();
    int GetSoldierAmountMax();
    bool IsEnemy();
    Vector3 GetPosition();
    bool IsPlayer();

}
