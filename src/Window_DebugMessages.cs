/*
 * Shows a single overlay that lists debug messages, newest first. Awake stores the one instance,
 * clears the text and hides the panel. The static methods route through that instance, so they can
 * only be called after Awake has run.
 */
using UnityEngine;
using UnityEngine.UI;
using myNameSpace;

public class Window_DebugMessages : MonoBehaviour {

    private static Window_DebugMessages instance;

    private Text messagesText;

    private void Awake() {
        instance = this;

        transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        transform.GetComponent<RectTransform>().sizeDelta = Vector2.zero;

        this.messagesText = transform.Find("Messages").GetComponent<Text>();

        ClearMessages();

        Hide_Instance();
    }

    private void Show_Instance(string message) {
        gameObject.SetActive(true);
        instance.messagesText.text = message;
    }

    public static void ClearMessages() {
        instance.messagesText.text = string.Empty;
    }

    /// <summary>
    /// When hidden, the panel is shown and its text is replaced by this message alone. When
    /// visible, the message is put on top and the whole text is cut to 1000 characters from the
    /// end, so the oldest text goes first: 990 existing characters plus a 20-character message and
    /// a newline make 1011, and the last 11 are dropped.
    /// </summary>
    public static void AddMessage(string message) {
        if(!instance.IsVisible()) {
            //Show
            Show(message);
        }
        else {
            string newText = message + "\n" + instance.messagesText.text;
            if(newText.Length > 1000) {
                newText = newText.Substring(0, 1000);
            }
            instance.messagesText.text = newText;
        }
    }

    public static void Hide() {
        instance.Hide_Instance();
    }

    private void Hide_Instance() {
        gameObject.SetActive(false);
    }

    public static void Show(string message) {
        instance.Show_Instance(message);
    }

    public static bool IsVisible_Static() {
        return instance.IsVisible();
    }

    private bool IsVisible() {
        return gameObject.activeSelf;
    }
    
}
