using UnityEngine;

/// <summary>
/// Reads the player's buttons and tells the windows when the input device changes.
/// </summary>
public static class InputHandler {

    public static MyUtils.DelVoid onChangeInput;

    public static void ClearChangeInputFuncs() {
        onChangeInput = null;
    }

}
