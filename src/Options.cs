using UnityEngine;

/// <summary>
/// The player's settings, kept in PlayerPrefs.
/// </summary>
public static class Options {

    public enum AudioType {
        Music,
        Sound,
    }

    // Keyboard bindings, one per InputHandler.ButtonAction.
    public static KeyCode K_Attack_X = KeyCode.J;
    public static KeyCode K_Attack_Y = KeyCode.K;
    public static KeyCode K_Dash = KeyCode.Space;
    public static KeyCode K_Counter = KeyCode.L;
    public static KeyCode K_Combo = KeyCode.U;
    public static KeyCode K_Up = KeyCode.W;
    public static KeyCode K_Down = KeyCode.S;
    public static KeyCode K_Left = KeyCode.A;
    public static KeyCode K_Right = KeyCode.D;
    public static KeyCode K_Menu_Select = KeyCode.Return;
    public static KeyCode K_Menu_Back = KeyCode.Escape;
    // Not a letter, digit or space: the creators read it while their text entry is open.
    public static KeyCode K_Menu_Action_1 = KeyCode.LeftControl;
    public static KeyCode K_Menu_Action_2 = KeyCode.Backspace;
    public static KeyCode K_Menu_Up = KeyCode.UpArrow;
    public static KeyCode K_Menu_Down = KeyCode.DownArrow;
    public static KeyCode K_Menu_Left = KeyCode.LeftArrow;
    public static KeyCode K_Menu_Right = KeyCode.RightArrow;
    public static KeyCode K_SelectButton = KeyCode.Tab;
    public static KeyCode K_Menu_Next = KeyCode.E;
    public static KeyCode K_Menu_Prev = KeyCode.Q;

    /// <summary>
    /// Smaller sprite sheets; set after a sheet failed to build.
    /// </summary>
    public static bool LowMemoryMode = PlayerPrefs.GetInt("LowMemoryMode", 0) == 1;

    public static float GetAudio(AudioType audioType) {
        return PlayerPrefs.GetFloat("Audio_" + audioType, 1f);
    }

    /// <summary>
    /// Stores the settings; refreshVolume also applies the music volume to the playing music.
    /// </summary>
    public static void Save(bool refreshVolume) {
        PlayerPrefs.SetInt("LowMemoryMode", LowMemoryMode ? 1 : 0);
        PlayerPrefs.Save();
        if (refreshVolume) Music_Player.RefreshVolume();
    }

    public static string GetMultiplayerName() {
        return PlayerPrefs.GetString("MultiplayerName", "Player");
    }

    public static void SaveMultiplayerName(string name) {
        PlayerPrefs.SetString("MultiplayerName", name);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// The saved multiplayer look, or a new default skeleton when none is saved.
    /// </summary>
    public static ISkeleton GetMultiplayerSkeleton() {
        ISkeleton skeleton = GameState.Skeleton.LoadSkeleton(PlayerPrefs.GetString("MultiplayerSkeleton", ""));
        if (skeleton == null) skeleton = new GameState.Skeleton();
        return skeleton;
    }

    public static void SaveMultiplayerSkeleton(ISkeleton skeleton) {
        PlayerPrefs.SetString("MultiplayerSkeleton", skeleton.Save());
        PlayerPrefs.Save();
    }

}
