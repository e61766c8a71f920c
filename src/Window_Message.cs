using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A story message. With no condition it waits for the player to confirm; with one it closes as
/// soon as the condition, polled every frame, reports true. Either way it then runs its callback,
/// which may show the next message. A new Show replaces the message on screen.
/// </summary>
public class Window_Message : MonoBehaviour {

    private static Window_Message instance;

    private Text messageText;
    private MyUtils.DelVoid onDone;
    private System.Func<bool> closeCondition;
    private int shownFrame;

    private void Awake() {
        instance = this;

        messageText = transform.Find("Text").GetComponent<Text>();

        Hide_Instance();
    }

    private void Update() {
        // The key that led to this message (a recruit, an attack) does not also confirm it.
        if (Time.frameCount == shownFrame) return;
        bool close = closeCondition == null ? InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Select) : closeCondition();
        if (!close) return;
        MyUtils.DelVoid callback = onDone;
        Hide_Instance();
        if (callback != null) callback();
    }

    private void Show_Instance(string message, MyUtils.DelVoid onDone, System.Func<bool> closeCondition) {
        gameObject.SetActive(true);
        messageText.text = message;
        this.onDone = onDone;
        this.closeCondition = closeCondition;
        shownFrame = Time.frameCount;
    }

    private void Hide_Instance() {
        onDone = null;
        closeCondition = null;
        gameObject.SetActive(false);
    }

    public static void Show(string message, MyUtils.DelVoid onDone, System.Func<bool> closeCondition) {
        instance.Show_Instance(message, onDone, closeCondition);
    }

}
