using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Modal text entry: typed letters (capitals with Shift), digits and spaces add to the text up to
/// the maximum length, Backspace removes the last one, and Menu_Select closes the window and calls
/// back with the text.
/// </summary>
public class Window_GamepadKeyboard : MonoBehaviour {

    private static Window_GamepadKeyboard instance;

    private string text;
    private int maxLength;
    private System.Action<string> onOk;

    private int shownFrame;

    private void Awake() {
        instance = this;
        gameObject.SetActive(false);
    }

    private void Update() {
        // The key that opened the window is not read again by it.
        if (Time.frameCount == shownFrame) return;
        bool shift = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);
        // KeyCode values from Space to Z are the characters' codes: ' ', '0'..'9', 'a'..'z'.
        for (KeyCode key = KeyCode.Space; key <= KeyCode.Z; key++) {
            char character = (char)key;
            if (Input.GetKeyDown(key) && (char.IsLetterOrDigit(character) || character == ' ') && text.Length < maxLength) {
                text += shift ? char.ToUpper(character) : character;
            }
        }
        if (Input.GetKeyDown(KeyCode.Backspace) && text.Length > 0) {
            text = text.Substring(0, text.Length - 1);
        }
        transform.Find("Text").GetComponent<Text>().text = text;

        if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Select)) {
            gameObject.SetActive(false);
            onOk(text);
        }
    }

    private void Show_Instance(string title, string text, System.Action<string> onOk, int maxLength) {
        gameObject.SetActive(true);
        shownFrame = Time.frameCount;
        transform.Find("Title").GetComponent<Text>().text = title;
        transform.Find("Text").GetComponent<Text>().text = text;
        this.text = text;
        this.onOk = onOk;
        this.maxLength = maxLength;
    }

    /// <summary>
    /// Every caller passes false or nothing for the last flag, which changes nothing here.
    /// </summary>
    public static void Show(string title, string text, System.Action<string> onOk, int maxLength, bool flag = false) {
        instance.Show_Instance(title, text, onOk, maxLength);
    }

}
