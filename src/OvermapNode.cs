using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A place on the overmap that is fought over: a region's castle, a village or outpost, or a node
/// fought outside the regions (the tutorial's). It belongs to whoever its army holder fights for.
/// </summary>
public class OvermapNode {

    public enum Type {
        Wilderness,
        Convoy,
        Castle,
        Outpost,
        Village,
        Tutorial,
    }

    /// <summary>
    /// The battlefield the node's battle is fought on.
    /// </summary>
    public enum NodeMap {
        Tutorial,
        Village,
        Castle,
    }

    public Type type;
    public NodeMap nodeMap;
    public Vector2 position;
    public Overmap_NodeArmyHolder overmapNodeArmyHolder;
    /// <summary>
    /// The roamer or convoy a Wilderness or Convoy node was made to fight: the node holds its army.
    /// </summary>
    public IArmyHolder armyHolder;
    public int armySoldierAmountMax;
    public int armySoldierAmountMaxBase;
    /// <summary>
    /// Whether the player's own nodes send reinforcements into this node's battle.
    /// </summary>
    public bool playerReinforcements = true;
    /// <summary>
    /// The roamers this node (a castle) sent out.
    /// </summary>
    public List<Overmap_Roamer> roamerList = new List<Overmap_Roamer>();

    public void SetupNodeMap(NodeMap nodeMap) {
        this.nodeMap = nodeMap;
    }

    public void DisablePlayerReinforcements() {
        playerReinforcements = false;
    }

    public Army GetArmy() {
        return (armyHolder ?? overmapNodeArmyHolder).GetArmy();
    }

    public bool IsEnemy() {
        return (armyHolder ?? overmapNodeArmyHolder).IsEnemy();
    }

    /// <summary>
    /// In this node's battle the side that does not hold the node attacks and the other defends.
    /// </summary>
    public bool IsAttacking(bool isEnemy) {
        return isEnemy != IsEnemy();
    }

    public bool IsDefending(bool isEnemy) {
        return isEnemy == IsEnemy();
    }

    /// <summary>
    /// The node goes to the winner, its garrison refilled when it changes hands (a village taken
    /// holds soldiers the player can recruit). Every battle ends the village tutorial; the tutorial's node
    /// completes the tutorial and is dropped, and a roamer's or convoy's node is dropped with the
    /// roamer or convoy when it was beaten.
    /// </summary>
    public void OvermapBattleOver(bool playerWon) {
        GameState_TutorialVillage.active = false;
        if (type == Type.Tutorial) {
            GameState_Tutorial.active = false;
            if (Overmap.temporaryNode == this) Overmap.temporaryNode = null;
            GameState.TutorialComplete();
            return;
        }
        if (armyHolder != null) {
            if (Overmap.temporaryNode == this) Overmap.temporaryNode = null;
            if (playerWon && armyHolder is Overmap_Roamer roamer) {
                Overmap.roamerList.Remove(roamer);
                roamer.castle.roamerList.Remove(roamer);
            }
            if (playerWon && armyHolder is Overmap_Convoy convoy) Overmap.convoyList.Remove(convoy);
            return;
        }
        // A node that changes hands starts at full strength under its new holder.
        if (overmapNodeArmyHolder.isEnemy == playerWon) GetArmy().soldierAmount = armySoldierAmountMax;
        overmapNodeArmyHolder.isEnemy = !playerWon;
    }

    /// <summary>
    /// A roamer of this node's side that leaves from position and keeps to one of roamerAreas.
    /// </summary>
    public Overmap_Roamer SpawnRoamer(Vector3 position, List<Vector2> roamerAreas, int soldierAmount) {
        Overmap_Roamer roamer = new Overmap_Roamer(this, position, roamerAreas, soldierAmount);
        roamerList.Add(roamer);
        Overmap.roamerList.Add(roamer);
        return roamer;
    }

}
