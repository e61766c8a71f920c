/*
 * Fades a full-screen black image between two alpha values over a given number of seconds. Show
 * sets the start alpha at once and works out a per-second rate, and Update then steps it in
 * unscaled time, so the fade runs even when Time.timeScale is zero. A fade that ends at or below
 * zero hides the window; other fades leave it shown.
 */
using UnityEngine;
using UnityEngine.UI;

public class Window_FadeToBlack : MonoBehaviour {
    private static Window_FadeToBlack instance;

    private Image black;
    private Color color;
    private bool isActive;
    /// <summary>
    /// Alpha change per second; its sign tells Update which way the fade runs.
    /// </summary>
    private float inc;
    private float start, end;

    private void Awake() {
        instance = this;

        transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        transform.GetComponent<RectTransform>().offsetMin = Vector2.zero;
        transform.GetComponent<RectTransform>().offsetMax = Vector2.zero;

        this.black = transform.Find("Black").GetComponent<Image>();
        color = new Color(0, 0, 0, 1);

        Hide_Instance();
    }

    private void Update() {
        if(!isActive) {
            return;
        }

        // With timer 2, start 0 and end 1, inc is 0.5, so alpha reaches 1 after about two seconds
        // of real time.
        color.a += inc * Time.unscaledDeltaTime;
        if(inc > 0) {
            if(color.a >= end) {
                //Finish
                isActive = false;
                color.a = end;
            }
        }
        else {
            // A zero inc lands in this branch; alpha already equals end, so the fade finishes on
            // the first frame.
            if(color.a <= end) {
                //Finish
                isActive = false;
                color.a = end;
                // Only a fade to transparent hides the window, so a fade to black stays on screen
                // until Hide or another Show.
                if(end <= 0) {
                    Hide_Instance();
                }
            }
        }
        black.color = color;
    }

    private void Show_Instance(float timer, float start, float end) {
        gameObject.SetActive(true);
        this.start = start;
        this.end = end;
        color.a = start;
        black.color = color;
        float d = end - start;
        // A timer of 0 divides to infinity and finishes on the next frame; start equal to end
        // gives no change, finished on the next frame.
        inc = d == 0f ? 0f : d / timer;
        isActive = true;
    }

    public static void Hide() {
        instance.Hide_Instance();
    }

    private void Hide_Instance() {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// With the defaults it fades from clear to fully black.
    /// </summary>
    public static void Show(float timer, float start = 0f, float end = 1f) {
        instance.Show_Instance(timer, start, end);
    }

    public static bool IsVisible_Static() {
        return instance.IsVisible();
    }

    private bool IsVisible() {
        return gameObject.activeSelf;
    }
}
