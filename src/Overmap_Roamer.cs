using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An army a castle sent out, of the castle's side then (taking the castle later does not win it).
/// It wanders around its roam position, which starts in one of its roamer areas.
/// </summary>
public class Overmap_Roamer : IArmyHolder {

    private const float speed = 10f;
    private const float roamRadius = 20f;

    public OvermapNode castle;
    public List<Vector2> roamerAreas;
    public Vector2 position;
    public Vector2 roamPosition;
    public bool boosted;
    public bool isEnemy;
    private Vector2 targetPosition;
    private Army army;

    public Overmap_Roamer(OvermapNode castle, Vector2 position, List<Vector2> roamerAreas, int soldierAmount) {
        this.castle = castle;
        this.position = position;
        this.roamerAreas = roamerAreas;
        isEnemy = castle.IsEnemy();
        army = new Army(this, Army.Type.Roamer, soldierAmount);
        SetRoamPosition(roamerAreas[Random.Range(0, roamerAreas.Count)]);
    }

    public void SetRoamPosition(Vector2 roamPosition) {
        this.roamPosition = roamPosition;
        targetPosition = roamPosition;
    }

    /// <summary>
    /// Walks to the target, then picks the next one near the roam position.
    /// </summary>
    public void Update(float deltaTime) {
        Vector2 toTarget = targetPosition - position;
        float step = speed * deltaTime;
        if (toTarget.magnitude <= step) {
            position = targetPosition;
            targetPosition = roamPosition + new Vector2(Random.Range(-roamRadius, roamRadius), Random.Range(-roamRadius, roamRadius));
        } else {
            position += toTarget.normalized * step;
        }
    }

    public void TestBoostPenalty() {
        boosted = Overmap.TestBoost(army, IsEnemy(), boosted);
    }

    public Army GetArmy() {
        return army;
    }

    public int GetSoldierAmountMax() {
        return castle.armySoldierAmountMax;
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
