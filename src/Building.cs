using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A building units can attack: it takes the building part of their damage and is destroyed at
/// zero health. Attackers get a slot around it to strike from, so they do not all stand in one spot.
/// The player's sword and combos do not hurt it.
/// </summary>
public class Building : MonoBehaviour, ITargetable {

    public static List<Building> instanceList;

    public bool isEnemy;
    public int health = 20;
    public float size = 10f;
    private bool dead;
    private ushort uniqueId;
    private int attackerCount;
    protected Dictionary<Unit, Vector3> unitAttackPositionDic = new Dictionary<Unit, Vector3>();

    public static void Init_Static() {
        instanceList = new List<Building>();
    }

    private void Awake() {
        instanceList.Add(this);
        uniqueId = GameHandler.GetNextUniqueId();
    }

    /// <summary>
    /// The nearest living building of that side within range, except ignore.
    /// </summary>
    public static ITargetable GetTarget(Vector3 pos, float range, bool targetTeamIsEnemy, ITargetable ignore) {
        ITargetable bestTarget = null;
        foreach (ITargetable building in GetTargetsInsideAoeArea_Alive(pos, range, targetTeamIsEnemy)) {
            if (building == ignore || !building.CanBeTargeted()) continue;
            if (bestTarget == null || Vector3.Distance(pos, building.GetPosition()) < Vector3.Distance(pos, bestTarget.GetPosition())) {
                bestTarget = building;
            }
        }
        return bestTarget;
    }

    public static List<ITargetable> GetTargetsInsideAoeArea_Alive(Vector3 pos, float range, bool teamIsEnemy) {
        List<ITargetable> targetList = new List<ITargetable>();
        foreach (Building building in instanceList) {
            if (building.IsEnemy() == teamIsEnemy && !building.IsDead() && Vector3.Distance(pos, building.GetPosition()) < range) {
                targetList.Add(building);
            }
        }
        return targetList;
    }

    /// <summary>
    /// A unit keeps its slot once given; new slots face the unit and fan out by 15 degrees each.
    /// </summary>
    public Vector3 GetUnitAttackPosition(Unit unit) {
        if (!unitAttackPositionDic.TryGetValue(unit, out Vector3 attackPosition)) {
            int count = unitAttackPositionDic.Count;
            int angle = (count % 2 == 0 ? 1 : -1) * 15 * ((count + 1) / 2);
            Vector3 dir = MyUtils.ApplyRotationToVector((unit.GetPosition() - GetPosition()).normalized, angle);
            attackPosition = GetPosition() + dir * (size + 5f);
            unitAttackPositionDic[unit] = attackPosition;
        }
        return attackPosition;
    }

    public void SetUnitAttackPosition(Unit unit, Vector3 attackPosition) {
        unitAttackPositionDic[unit] = attackPosition;
    }

    public void Damage(ITargetable attacker, Damage_Info damageInfo) {
        HealthDamage(damageInfo.building);
    }

    public void Damage(ITargetableObject attackerObject, Damage_Info damageInfo) {
        HealthDamage(damageInfo.building);
    }

    private void HealthDamage(int amount) {
        if (dead) return;
        health -= amount;
        if (health <= 0) {
            dead = true;
            instanceList.Remove(this);
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// The player's sword does not hurt buildings.
    /// </summary>
    public bool Damage(Player.GamepadButton gamepadButton, ITargetable attacker) {
        return false;
    }

    public void DamagePlayerCombo(Player.Combo combo) {
        Debug.Log("Building.DamagePlayerCombo(); no effect");
    }

    // Buildings neither move, get stunned nor show health buttons.
    public void Knockback(Vector3 from, float distance) { }
    public void GetStunned() { }
    public void ShowHighlightHealthButtons() { }
    public void HideHighlightHealthButtons() { }

    public Vector3 GetPosition() {
        return transform.position;
    }

    public Transform GetTransform() {
        return transform;
    }

    public float GetSize() {
        return size;
    }

    public ushort GetUniqueId() {
        return uniqueId;
    }

    public bool IsEnemy() {
        return isEnemy;
    }

    public bool IsDead() {
        return dead;
    }

    public bool CanBeTargeted() {
        return !dead;
    }

    public bool CanAddAttacker() {
        return attackerCount < 10;
    }

    public void AddAttacker() {
        attackerCount++;
    }

    public void RemAttacker() {
        attackerCount--;
    }

}
