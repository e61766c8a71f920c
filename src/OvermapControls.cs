using UnityEngine;

/// <summary>
/// The player's input on the overmap: the arrow keys move the cursor, select opens the info of the
/// node under it (or sends the knight being ordered there) and the select button (K_SelectButton)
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
            if (nearest != null) Window_NodeInfo.Show(nearest);
        } else if (Input.GetKeyDown(Options.K_SelectButton)) {
            Window_PlayerUpgrades_2.Show();
        }
    }

}
