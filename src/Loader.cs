/*
 * Switches scenes through an intermediate "LoadingScreen" scene using static state. Load or
 * LoadAsync records the target and callbacks, then opens LoadingScreen. The Loader there loads the
 * target either at once in LateUpdate, or asynchronously with activation held back until a
 * callback allows it. LevelLoaded, called from the target scene, runs the stored delegate once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Loader : MonoBehaviour {

    public delegate void LoadDelegate(string level);
    public delegate void DelOnAsyncLevelLoadReadyToComplete();
    public delegate bool DelCanCompleteAsyncLevelLoad();

    public static LoadDelegate loadDelegate;
    public static string loadLevel = null;

    public static bool loadAsync;
    private static DelOnAsyncLevelLoadReadyToComplete onAsyncLevelLoadReadyToComplete;
    private static DelCanCompleteAsyncLevelLoad canCompleteAsyncLevelLoad;
    private static AsyncOperation asyncOperation;
    private static string activeScene;

    private void Start() {
        if (loadAsync) {
            StartCoroutine(Coroutine_LoadAsync());
        }
    }

    private void Update() {
        // Progress stops at 0.9 while allowSceneActivation is false, so this marks a load that is
        // only waiting for activation.
        if (asyncOperation != null && asyncOperation.progress >= .9f) {
            // This callback is cleared after the call so it runs once. The completion check below
            // is asked again every frame until it returns true.
            if (onAsyncLevelLoadReadyToComplete != null) {
                onAsyncLevelLoadReadyToComplete();
                onAsyncLevelLoadReadyToComplete = null;
            }
            if (canCompleteAsyncLevelLoad()) {
                asyncOperation.allowSceneActivation = true;
            }
        }
    }

    private void LateUpdate() {
        if (!loadAsync) {
            // Clears the cached name so GetActiveScene reads the new scene.
            activeScene = null;
            SceneManager.LoadScene(loadLevel);
        }
    }

    public static string GetActiveScene() {
        // Caches the name on the first call; both load paths and LevelLoaded reset it to null.
        if (activeScene == null) {
            activeScene = SceneManager.GetActiveScene().name;
        }
        return activeScene;
    }

    public static float GetLoadingProgress() {
        // Stays 0 for synchronous loads, which never set asyncOperation.
        if (asyncOperation != null) {
            return asyncOperation.progress;
        } else {
            return 0f;
        }
    }

    private IEnumerator Coroutine_LoadAsync() {
        asyncOperation = SceneManager.LoadSceneAsync(loadLevel);
        asyncOperation.allowSceneActivation = false;
        yield return asyncOperation;
    }

    public static void Load(string level) {
        Load(level, null);
    }

    public static void Load(string level, LoadDelegate _loadDelegate) {
        InputHandler.ClearChangeInputFuncs();
        Localization.ClearChangeLanguageFuncs();

        loadLevel = level;
        loadDelegate = _loadDelegate;
        // Resets every async field, so state from an earlier async load cannot complete this load
        // or report progress for it.
        loadAsync = false;
        asyncOperation = null;
        canCompleteAsyncLevelLoad = null;
        onAsyncLevelLoadReadyToComplete = null;
        activeScene = null;
        SceneManager.LoadScene("LoadingScreen");
    }
    public static void LevelLoaded() {
        if (loadDelegate != null) {
            loadDelegate(loadLevel);
            // Cleared so that a later LevelLoaded call without a new load does not run it again.
            loadDelegate = null;
        }
        activeScene = null;
    }

    public static void LoadAsync(string level, DelOnAsyncLevelLoadReadyToComplete onAsyncLevelLoadReadyToComplete, DelCanCompleteAsyncLevelLoad canCompleteAsyncLevelLoad, LoadDelegate _loadDelegate) {

        InputHandler.ClearChangeInputFuncs();
        Localization.ClearChangeLanguageFuncs();

        loadLevel = level;
        loadDelegate = _loadDelegate;
        loadAsync = true;
        asyncOperation = null;
        Loader.canCompleteAsyncLevelLoad = canCompleteAsyncLevelLoad;
        Loader.onAsyncLevelLoadReadyToComplete = onAsyncLevelLoadReadyToComplete;
        activeScene = null;
        SceneManager.LoadScene("LoadingScreen");
    }
}
