using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Units that keep formation around their leader (a hero or the player): each unit has a slot on
/// rings of eight around the leader, and the heroes that follow the leader stand behind the rings.
/// </summary>
public class Squad {

    private IFollowable leader;
    private List<Unit> unitList;

    public Squad(IFollowable leader) {
        this.leader = leader;
        unitList = new List<Unit>();
    }

    public void AddUnit(Unit unit) {
        unitList.Add(unit);
        unit.SetSquad(this);
        unit.SetBehaviourType(Unit.BehaviourType.Squad);
    }

    /// <summary>
    /// Rings 15, 25, 35... around the leader, eight slots each, every ring turned by half a slot.
    /// </summary>
    public Vector3 GetUnitMoveTo(Unit unit) {
        int index = unitList.IndexOf(unit);
        int ring = index / 8;
        return leader.GetPosition() + MyUtils.GetVectorFromAngle((index % 8) * 45 + ring * 22) * (15f + 10f * ring);
    }

    /// <summary>
    /// Heroes take turns at three slots behind the leader, outside the first rings.
    /// </summary>
    public Vector3 GetHeroMoveTo(Hero hero) {
        int index = Hero.instanceList.IndexOf(hero);
        return leader.GetPosition() + MyUtils.GetVectorFromAngle(225 + 45 * (index % 3)) * 40f;
    }

    public void UnitDied(Unit unit) {
        unitList.Remove(unit);
    }

    /// <summary>
    /// The share of the squad within radius of pos; an empty squad counts as all there.
    /// </summary>
    public float GetUnitRatioAtPosition(Vector3 pos, float radius) {
        if (unitList.Count == 0) return 1f;
        int count = 0;
        foreach (Unit unit in unitList) {
            if (Vector3.Distance(unit.GetPosition(), pos) <= radius) count++;
        }
        return count * 1f / unitList.Count;
    }

    public void TeleportToBehaviourPosition() {
        foreach (Unit unit in unitList) {
            unit.TeleportToBehaviourPosition();
        }
    }

}
