using UnityEngine;

/// <summary>
/// A knight on the overmap with his army: an enemy one tied to his home region, or one the player
/// recruited and gives orders to.
/// </summary>
public class Overmap_Hero : IArmyHolder {

    private const float speed = 30f;

    public Vector2 position;
    /// <summary>
    /// Where the hero was ordered to go.
    /// </summary>
    public Vector2 targetPosition;
    public Overmap.Region homeRegion;
    public bool boosted;
    public Hero_Info heroInfo;
    private bool isEnemy;
    private Army army;

    public Overmap_Hero(Vector2 position, bool isEnemy, int soldierAmount, Overmap.Region homeRegion, int level) {
        this.position = position;
        targetPosition = position;
        this.isEnemy = isEnemy;
        this.homeRegion = homeRegion;
        army = new Army(this, Army.Type.Hero, soldierAmount);
        heroInfo = new Hero_Info(isEnemy, level);
    }

    public void Update(float deltaTime) {
        Vector2 toTarget = targetPosition - position;
        float step = speed * deltaTime;
        position = toTarget.magnitude <= step ? targetPosition : position + toTarget.normalized * step;
    }

    public void TestBoostPenalty() {
        boosted = Overmap.TestBoost(army, isEnemy, boosted);
    }

    public Army GetArmy() {
        return army;
    }

    public int GetSoldierAmountMax() {
        return army.soldierAmount;
    }

    public bool IsEnemy() {
        return isEnemy;
    }

    public Vector3 GetPosition() {
        return position;
    }

    public bool IsPlayer() {
        return false;
    }

}
