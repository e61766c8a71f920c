using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the campaign's time on the overmap, as minutes and seconds.
/// </summary>
public class OvermapWindow_Timer : MonoBehaviour {

    private static OvermapWindow_Timer instance;

    private Text timerText;

    private void Awake() {
        instance = this;

        timerText = transform.Find("Text").GetComponent<Text>();
    }

    private void Update() {
        int seconds = (int)GameState.overmapTimer;
        timerText.text = (seconds / 60) + ":" + (seconds % 60).ToString("00");
    }

    /// <summary>
    /// The character creators call this from the main menu too, where there is no timer.
    /// </summary>
    public static void Hide() {
        if (instance != null) instance.Hide_Instance();
    }

    private void Hide_Instance() {
        gameObject.SetActive(false);
    }

}
