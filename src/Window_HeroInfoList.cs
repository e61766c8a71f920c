using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The battle's list of dead heroes with the seconds left until each respawns.
/// </summary>
public class Window_HeroInfoList : MonoBehaviour {

    private static Window_HeroInfoList instance;

    private Dictionary<Hero_Info, float> deadHeroTimers = new Dictionary<Hero_Info, float>();

    private void Awake() {
        instance = this;
        Refresh();
    }

    /// <summary>
    /// A hero whose timer ran out has respawned and leaves the list.
    /// </summary>
    public static void UpdateHeroDead(Hero_Info heroInfo, float timer, float timerMax) {
        if (timer > 0f) {
            instance.deadHeroTimers[heroInfo] = timer;
        } else {
            instance.deadHeroTimers.Remove(heroInfo);
        }
        instance.Refresh();
    }

    private void Refresh() {
        string text = "";
        foreach (KeyValuePair<Hero_Info, float> deadHero in deadHeroTimers) {
            text += deadHero.Key.GetName() + " " + Mathf.CeilToInt(deadHero.Value) + "\n";
        }
        transform.Find("Text").GetComponent<Text>().text = text;
    }

}
