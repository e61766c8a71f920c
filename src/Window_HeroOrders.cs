/*
 * Shows the player's non-enemy overmap heroes, each with the soldier count of his army, and keeps
 * a selected index into that list. Show resets the index to the top, the arrow keys move it and
 * redraw, and select stores the hero in OvermapControls.orderingHero, hides the tab and broadcasts
 * Window_HeroOrders_OrderingHero with him. Input is read only while OvermapControls.isEnabled.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The info window's knights tab: the player's knights, one a line. Up and down pick one, select
/// closes the tab to order him: the next select on the overmap sends him to the cursor.
/// </summary>
public class Window_HeroOrders : MonoBehaviour {

    private static Window_HeroOrders instance;

    private Text listText;
    private int selectedIndex;

    private void Awake() {
        instance = this;

        listText = transform.Find("Text").GetComponent<Text>();

        Hide_Instance();
    }

    private void Update() {
        if (!OvermapControls.isEnabled) return;
        // The list is rebuilt every frame, so selectedIndex always indexes the current friendly
        // heroes in Overmap.heroList order.
        List<Overmap_Hero> heroList = Overmap.heroList.FindAll(hero => !hero.IsEnemy());
        if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Back)) {
            Hide_Instance();
        } else if (Input.GetKeyDown(KeyCode.UpArrow) && selectedIndex > 0) {
            selectedIndex--;
            Refresh(heroList);
        } else if (Input.GetKeyDown(KeyCode.DownArrow) && selectedIndex < heroList.Count - 1) {
            selectedIndex++;
            Refresh(heroList);
        } else if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Select) && selectedIndex < heroList.Count) {
            OvermapControls.orderingHero = heroList[selectedIndex];
            Hide_Instance();
            Event_Speaker.Broadcast(Event_Trigger.Window_HeroOrders_OrderingHero, OvermapControls.orderingHero);
        }
    }

    private void Refresh(List<Overmap_Hero> heroList) {
        List<string> lines = new List<string>();
        for (int i = 0; i < heroList.Count; i++) {
            lines.Add((i == selectedIndex ? "> " : "  ") + heroList[i].heroInfo.GetName() + " " + heroList[i].GetArmy().soldierAmount);
        }
        listText.text = string.Join("\n", lines.ToArray());
    }

    private void Show_Instance() {
        gameObject.SetActive(true);
        selectedIndex = 0;
        Refresh(Overmap.heroList.FindAll(hero => !hero.IsEnemy()));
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
