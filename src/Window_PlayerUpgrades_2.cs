using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The info window's first tab: the player's level, upgrade points, gold, and his army against his max army. Next (K_Menu_Next)
/// switches to the knights tab (Window_HeroOrders), back closes.
/// </summary>
public class Window_PlayerUpgrades_2 : MonoBehaviour {

    private static Window_PlayerUpgrades_2 instance;

    private Text infoText;

    private void Awake() {
        instance = this;

        infoText = transform.Find("Text").GetComponent<Text>();

        Hide_Instance();
    }

    private void Update() {
        if (!OvermapControls.isEnabled) return;
        if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Back)) {
            Hide_Instance();
        } else if (Input.GetKeyDown(Options.K_Menu_Next)) {
            Hide_Instance();
            Window_HeroOrders.Show();
        }
    }

    private void Show_Instance() {
        gameObject.SetActive(true);
        infoText.text = "Level " + (GameState.playerInfo.level + 1) + "\nUpgrade points " + GameState.playerInfo.upgradePoints + "\nGold " + GameState.GetGold() + "\nArmy " + GameState.playerInfo.GetArmySoldierAmount() + "/" + GameState.playerInfo.GetSoldierAmountMax();
    }

    private void Hide_Instance() {
        gameObject.SetActive(false);
    }

    public static void Show() {
        instance.Show_Instance();
    }

    public static bool IsVisible_Static() {
        return instance.gameObject.activeSelf;
    }

}
