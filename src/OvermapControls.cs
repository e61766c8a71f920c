using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's input on the overmap: the arrow keys move the cursor, select opens the info of the
/// node under it, attacks the enemy roamer or convoy under it (or sends the knight being ordered there) and the select button (K_SelectButton)
/// opens the info window. The story turns it off while it talks.
/// </summary>
public class OvermapControls : MonoBehaviour {

    private const float cursorSpeed = 150f;
    public const float selectDistance = 40f;

    public static bool isEnabled = true;
    public static Vector3 cursorPosition;
    /// <summary>
    /// The knight picked in the knights tab, waiting for the place to go to.
    /// </summary>
    public static Overmap_Hero orderingHero;

    private void Update() {
        if (!isEnabled || Window_NodeInfo.IsVisible_Static() || Window_RecruitHero.IsVisible_Static() || Window_PlayerUpgrades_2.IsVisible_Static() || Window_HeroOrders.IsVisible_Static()) return;

        Vector3 move = Vector3.zero;
        if (Input.GetKey(KeyCode.LeftArrow)) move.x -= 1f;
        if (Input.GetKey(KeyCode.RightArrow)) move.x += 1f;
        if (Input.GetKey(KeyCode.DownArrow)) move.y -= 1f;
        if (Input.GetKey(KeyCode.UpArrow)) move.y += 1f;
        cursorPosition += move * cursorSpeed * Time.deltaTime;

        if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Select) && orderingHero != null) {
            orderingHero.targetPosition = cursorPosition;
            orderingHero = null;
        } else if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Select)) {
            OvermapNode nearest = null;
            foreach (OvermapNode node in Overmap.GetNodeList()) {
                float distance = Vector3.Distance(cursorPosition, node.position);
                if (distance < selectDistance && (nearest == null || distance < Vector3.Distance(cursorPosition, nearest.position))) nearest = node;
            }
            IArmyHolder nearestArmyHolder = null;
            float nearestDistance = nearest != null ? Vector3.Distance(cursorPosition, nearest.position) : selectDistance;
            List<IArmyHolder> armyHolderList = new List<IArmyHolder>(Overmap.roamerList);
            armyHolderList.AddRange(Overmap.convoyList);
            foreach (IArmyHolder armyHolder in armyHolderList) {
                float distance = Vector3.Distance(cursorPosition, armyHolder.GetPosition());
                if (armyHolder.IsEnemy() && distance < nearestDistance) {
                    nearestArmyHolder = armyHolder;
                    nearestDistance = distance;
                }
            }
            if (nearestArmyHolder != null) {
                Attack(nearestArmyHolder);
            } else if (nearest != null) {
                Window_NodeInfo.Show(nearest);
            }
        } else if (Input.GetKeyDown(Options.K_SelectButton)) {
            Window_PlayerUpgrades_2.Show();
        }
    }

    /// <summary>
    /// A roamer's battle is fought on a Wilderness node made for it, a convoy's on a Convoy one,
    /// kept as the overmap's temporary node while it lasts.
    /// </summary>
    private static void Attack(IArmyHolder armyHolder) {
        OvermapNode node = new OvermapNode();
        node.type = armyHolder is Overmap_Convoy ? OvermapNode.Type.Convoy : OvermapNode.Type.Wilderness;
        node.SetupNodeMap(OvermapNode.NodeMap.Village);
        node.position = armyHolder.GetPosition();
        node.armyHolder = armyHolder;
        if (Window_NodeInfo.Attack(node)) Overmap.temporaryNode = node;
    }

}
