using UnityEngine;

/// <summary>
/// Keeps one window of the main menu visible at a time.
/// </summary>
public class MainMenuHandler : MonoBehaviour {

    public enum WindowType {
        Main,
        Credits,
    }

    private static MainMenuHandler instance;

    public Window_MainMenu window_MainMenu;
    public Window_Credits window_Credits;

    private void Awake() {
        instance = this;
    }

    public static void ActiveWindow_Static(WindowType windowType) {
        instance.ActiveWindow(windowType);
    }

    /// <summary>Shows the window of that type and hides the others.</summary>
    private void ActiveWindow(WindowType windowType) {
        // In WindowType order.
        IMainMenuWindow[] windows = { window_MainMenu, window_Credits };
        for (int i = 0; i < windows.Length; i++) {
            if (i == (int)windowType) {
                windows[i].Show();
            } else {
                windows[i].Hide();
            }
        }
    }

}
