using UnityEngine;

/// <summary>
/// The battle's tutorial prompts: one child a state, named after it, shown and hidden on its own.
/// </summary>
public class Window_Tutorial : MonoBehaviour {

    public enum State {
        VillageNode_TakeOverNextCapturePoint,
        IncomingReinforcements,
    }

    private static Window_Tutorial instance;

    private void Awake() {
        instance = this;

        foreach (State state in System.Enum.GetValues(typeof(State))) {
            Hide_Instance(state);
        }
    }

    private void Show_Instance(State state) {
        transform.Find(state.ToString()).gameObject.SetActive(true);
    }

    private void Hide_Instance(State state) {
        transform.Find(state.ToString()).gameObject.SetActive(false);
    }

    public static void Show(State state) {
        instance.Show_Instance(state);
    }

    public static void Hide(State state) {
        instance.Hide_Instance(state);
    }

}
