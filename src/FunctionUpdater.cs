using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Calls a function every frame until it returns true, driven by the frame loop through a GameObject of its own.
/// </summary>
public static class FunctionUpdater {

    private static List<Updater> updaterList = new List<Updater>();

    /// <summary>
    /// stopAllWithSameName stops the running functions of that name before this one starts.
    /// </summary>
    public static void NewFunc(System.Func<bool> updateFunc, string functionName = "", bool stopAllWithSameName = false) {
        if (stopAllWithSameName) StopAllFunc(functionName);
        GameObject gameObject = new GameObject("FunctionUpdater", typeof(Updater));
        Updater updater = gameObject.GetComponent<Updater>();
        updater.updateFunc = updateFunc;
        updater.functionName = functionName;
        updaterList.Add(updater);
    }

    public static void StopAllFunc(string functionName) {
        foreach (Updater updater in updaterList.ToArray()) {
            if (updater.functionName == functionName) updater.Stop();
        }
    }

    private class Updater : MonoBehaviour {

        public System.Func<bool> updateFunc;
        public string functionName;

        private void Update() {
            if (updateFunc()) Stop();
        }

        public void Stop() {
            updaterList.Remove(this);
            enabled = false;
            Destroy(gameObject);
        }

        private void OnDestroy() {
            updaterList.Remove(this);
        }
    }

}
