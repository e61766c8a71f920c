using UnityEngine;

/// <summary>
/// Loads the game's assets from the Resources folders.
/// </summary>
public static class Resource_Loader {

    public static Object Load(string path) {
        return Resources.Load(path);
    }

}
