using UnityEngine;

/// <summary>
/// A castle gate across the way in (sieges run along x): attackers line up along its width rather
/// than around it. Once broken the siege moves into the courtyard.
/// </summary>
public class Building_Gate : Building {

    public float width = 40f;

    private void OnDestroy() {
        if (IsDead()) GameState_CastleSiege.state = GameState_CastleSiege.State.Courtyard;
    }

    /// <summary>
    /// With alongWidth, slots are spread along the gate on the side the unit comes from.
    /// </summary>
    public Vector3 GetUnitAttackPosition(Unit unit, bool alongWidth) {
        if (!alongWidth) return GetUnitAttackPosition(unit);
        if (!unitAttackPositionDic.TryGetValue(unit, out Vector3 attackPosition)) {
            int slotAmount = Mathf.Max(1, (int)(width / 8f));
            int slot = unitAttackPositionDic.Count % slotAmount;
            float side = unit.GetPosition().x < GetPosition().x ? -1f : 1f;
            attackPosition = GetPosition() + new Vector3(side * (size + 5f), -width / 2f + 4f + slot * 8f);
            unitAttackPositionDic[unit] = attackPosition;
        }
        return attackPosition;
    }

}
