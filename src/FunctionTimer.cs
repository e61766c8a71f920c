using UnityEngine;

/// <summary>
/// Runs an action once after a delay, driven by the frame loop through a GameObject of its own.
/// The GameObject belongs to the active scene, so a scene change drops pending timers.
/// </summary>
public static class FunctionTimer {

    public static void NewTimer(System.Action action, float seconds, bool useUnscaledDeltaTime = false) {
        GameObject gameObject = new GameObject("FunctionTimer", typeof(Updater));
        Updater updater = gameObject.GetComponent<Updater>();
        updater.action = action;
        updater.timer = seconds;
        updater.useUnscaledDeltaTime = useUnscaledDeltaTime;
    }

    private class Updater : MonoBehaviour {

        public System.Action action;
        public float timer;
        public bool useUnscaledDeltaTime;

        private void Update() {
            timer -= useUnscaledDeltaTime ? Time.unscaledDeltaTime : Time.deltaTime;
            if (timer <= 0f) {
                Destroy(gameObject);
                action();
            }
        }
    }

}
