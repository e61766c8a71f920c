using UnityEngine;

/// <summary>
/// The garrison of an overmap node: its side, and an army sized by the node's level.
/// </summary>
public class Overmap_NodeArmyHolder : IArmyHolder {

    public bool isEnemy;
    private OvermapNode node;
    private Army army;

    public Overmap_NodeArmyHolder(OvermapNode node, bool isEnemy, int level) {
        this.node = node;
        this.isEnemy = isEnemy;
        army = new Army(this, Army.Type.Node, level * 40);
    }

    public Army GetArmy() {
        return army;
    }

    public int GetSoldierAmountMax() {
        return node.armySoldierAmountMax;
    }

    public bool IsEnemy() {
        return isEnemy;
    }

    public Vector3 GetPosition() {
        return node.position;
    }

    public bool IsPlayer() {
        return false;
    }

}
