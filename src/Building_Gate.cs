using UnityEngine;

/// <summary>
/// A castle gate: attackers line up along its width rather than around it.
/// </summary>
public class Building_Gate : Building {

    public float width = 40f;

    /// <summary>
    /// With alongWidth, slots are spread along the gate on the side the unit comes from.
    /// </summary>
    public Vector3 GetUnitAttackPosition(Unit unit, bool alongWidth) {
        if (!alongWidth) return GetUnitAttackPosition(unit);
        if (!unitAttackPositionDic.TryGetValue(unit, out Vector3 attackPosition)) {
            int slotAmount = Mathf.Max(1, (int)(width / 8f));
            int slot = unitAttackPositionDic.Count % slotAmount;
            float side = unit.GetPosition().y < GetPosition().y ? -1f : 1f;
            attackPosition = GetPosition() + new Vector3(-width / 2f + 4f + slot * 8f, side * (size + 5f));
            unitAttackPositionDic[unit] = attackPosition;
        }
        return attackPosition;
    }

}
