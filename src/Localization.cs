using UnityEngine;

/// <summary>
/// The game's strings in the active language.
/// </summary>
public static class Localization {

    public static MyUtils.DelVoid onChangeLanguage;

    public static void ClearChangeLanguageFuncs() {
        onChangeLanguage = null;
    }

}
