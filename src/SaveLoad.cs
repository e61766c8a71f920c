using System.IO;
using UnityEngine;

/// <summary>
/// Keeps the campaign in a file in Application.persistentDataPath, one line each: the save version,
/// GameState.Save() and Overmap.Save().
/// </summary>
public static class SaveLoad {

    /// <summary>
    /// The versions whose saves needed a fix on load, oldest first; the last is the one written now.
    /// </summary>
    public static readonly string[] versions = { "0.02", "0.17b", "1.0" };

    /// <summary>
    /// The version of the save being loaded; null when none is loading.
    /// </summary>
    public static string loadingVersion;

    /// <summary>
    /// Links a loaded save makes to the overmap's lists; Load runs them once the lists exist.
    /// </summary>
    public static MyUtils.DelVoid LinkReferences;

    private static string GetSavePath() {
        return Path.Combine(Application.persistentDataPath, "save.txt");
    }

    public static void AutoSave() {
        File.WriteAllText(GetSavePath(), versions[versions.Length - 1] + "\n" + GameState.Save() + "\n" + Overmap.Save());
    }

    /// <summary>
    /// Starts the game state afresh from the saved campaign; false, with nothing changed, when there is none.
    /// </summary>
    public static bool Load() {
        if (!File.Exists(GetSavePath())) return false;
        string[] lines = MyUtils.SplitString(File.ReadAllText(GetSavePath()), "\n");
        LinkReferences = null;
        loadingVersion = lines[0];
        GameState.ResetInit();
        GameState.Load(lines[1]);
        Overmap.Load(lines[2]);
        loadingVersion = null;
        MyUtils.DelVoid linkReferences = LinkReferences;
        LinkReferences = null;
        if (linkReferences != null) linkReferences();
        return true;
    }

}
