/*
 * Opened for one castle node, it shows the friendly knights against their maximum, as "2/3". Each
 * select while GameState reports space adds a new Overmap_Hero at the castle to Overmap.heroList,
 * redraws the count and broadcasts Overmap_HeroSpawned. Input is read only while
 * OvermapControls.isEnabled.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The recruit tab of a castle the player holds: select recruits a knight there while the player
/// has room for one more, back closes.
/// </summary>
public class Window_RecruitHero : MonoBehaviour {

    /// <summary>
    /// Soldier count passed to each knight recruited here.
    /// </summary>
    private const int knightSoldierAmount = 20;

    private static Window_RecruitHero instance;

    private Text infoText;
    private OvermapNode castle;

    private void Awake() {
        instance = this;

        infoText = transform.Find("Text").GetComponent<Text>();

        Hide_Instance();
    }

    private void Update() {
        if (!OvermapControls.isEnabled) return;
        if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Back)) {
            Hide_Instance();
        } else if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Select) && GameState.PlayerHasSpaceToRecruitFriendlyKnight()) {
            // The region is the one whose castle is this node; Find gives null if none matches.
            Overmap_Hero hero = new Overmap_Hero(castle.position, false, knightSoldierAmount, Overmap.regionList.Find(region => region.castle == castle), 1);
            Overmap.heroList.Add(hero);
            // Refresh comes after the add so the count includes the new knight, for example 2/3
            // becoming 3/3.
            Refresh();
            Event_Speaker.Broadcast(Event_Trigger.Overmap_HeroSpawned, hero);
        }
    }

    private void Refresh() {
        infoText.text = Overmap.GetFriendlyHeroAmount() + "/" + GameState.overmapUpgrades.GetMaxFriendlyKnights();
    }

    private void Show_Instance(OvermapNode castle) {
        gameObject.SetActive(true);
        this.castle = castle;
        Refresh();
    }

    private void Hide_Instance() {
        gameObject.SetActive(false);
    }

    public static void Show(OvermapNode castle) {
        instance.Show_Instance(castle);
    }

    public static bool IsVisible_Static() {
        return instance.gameObject.activeSelf;
    }

}
