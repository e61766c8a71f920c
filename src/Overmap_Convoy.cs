/*
 * Holds an overmap convoy's position and army; its side is fixed to the enemy, and its current
 * army size also serves as its maximum.
 */
using UnityEngine;

/// <summary>
/// An enemy supply convoy on the overmap.
/// </summary>
public class Overmap_Convoy : IArmyHolder {

    public Vector2 position;
    public bool boosted;
    private Army army;

    public Overmap_Convoy(Vector2 position, int soldierAmount) {
        this.position = position;
        army = new Army(this, Army.Type.Convoy, soldierAmount);
    }

    /// <summary>
    /// Doubles or halves the army through Overmap.TestBoost and keeps whether it is doubled now.
    /// </summary>
    public void TestEnemyMinionBoost() {
        boosted = Overmap.TestBoost(army, true, boosted);
    }

    public Army GetArmy() {
        return army;
    }

    public int GetSoldierAmountMax() {
        return army.soldierAmount;
    }

    public bool IsEnemy() {
        return true;
    }

    public Vector3 GetPosition() {
        return position;
    }

    public bool IsPlayer() {
        return false;
    }

}
