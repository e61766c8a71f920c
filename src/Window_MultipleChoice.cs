using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A modal list of choices: Menu_Up/Menu_Down move the mark (wrapping), Menu_Select closes the
/// window and runs the chosen one's callback.
/// </summary>
public class Window_MultipleChoice : MonoBehaviour {

    public class Choice {

        public string text;
        public MyUtils.DelVoid action;

        public Choice(string text, MyUtils.DelVoid action) {
            this.text = text;
            this.action = action;
        }

    }

    private static Window_MultipleChoice instance;

    private Choice[] choices;
    private int selected;

    private int shownFrame;

    private void Awake() {
        instance = this;
        gameObject.SetActive(false);
    }

    private void Update() {
        // The key that opened the window is not read again by it.
        if (Time.frameCount == shownFrame) return;
        if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Up)) {
            selected = (selected + choices.Length - 1) % choices.Length;
            RefreshChoices();
        }
        if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Down)) {
            selected = (selected + 1) % choices.Length;
            RefreshChoices();
        }
        if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Select)) {
            gameObject.SetActive(false);
            choices[selected].action();
        }
    }

    /// <summary>One line a choice, the selected one marked with "> ".</summary>
    private void RefreshChoices() {
        string text = "";
        for (int i = 0; i < choices.Length; i++) {
            text += (i == selected ? "> " : "  ") + choices[i].text + "\n";
        }
        transform.Find("Choices").GetComponent<Text>().text = text;
    }

    private void Show_Instance(string title, Choice[] choices) {
        gameObject.SetActive(true);
        shownFrame = Time.frameCount;
        transform.Find("Title").GetComponent<Text>().text = title;
        this.choices = choices;
        selected = 0;
        RefreshChoices();
    }

    public static void Show(string title, Choice[] choices) {
        instance.Show_Instance(title, choices);
    }

}
