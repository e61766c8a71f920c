/*
 * Maps each game action to a keyboard key set in Options and to a fixed gamepad button, and
 * remembers which device pressed a button last. GetButtonDown is the only place that switches the
 * device. SetActiveInput calls onChangeInput only when the device really changes, so subscribers
 * can redraw the button prompts that GetSprite picks for that device. Movement is read from the
 * keyboard keys alone.
 */
using UnityEngine;

/// <summary>
/// Reads the player's buttons and tells the windows when the input device changes.
/// </summary>
public static class InputHandler {

    public enum ButtonAction {
        Attack_X,
        Attack_Y,
        Dash,
        Counter,
        Combo,
        Menu_Select,
        Menu_Back,
        Menu_Action_1,
        Menu_Action_2,
        Menu_Up,
        Menu_Down,
        Menu_Left,
        Menu_Right,
    }

    /// <summary>
    /// Subscribers are chained on this delegate. ClearChangeInputFuncs drops all of them at once
    /// and leaves it null, so SetActiveInput skips the call.
    /// </summary>
    public static MyUtils.DelVoid onChangeInput;

    /// <summary>
    /// Starts false, so prompts show keyboard keys until the first gamepad button press.
    /// </summary>
    private static bool activeInputGamepad;

    public static void ClearChangeInputFuncs() {
        onChangeInput = null;
    }

    /// <summary>
    /// True once the last button used came from a gamepad.
    /// </summary>
    public static bool IsActiveInput_Gamepad() {
        return activeInputGamepad;
    }

    /// <summary>
    /// The direction the movement keys point, of length 1, or zero.
    /// </summary>
    public static Vector3 GetMovementVector() {
        // Opposite keys cancel out. Up and Right together give (1, 1, 0), which normalizes to
        // about (0.71, 0.71, 0), so diagonal movement is no faster than straight movement.
        Vector3 movementVector = Vector3.zero;
        if (Input.GetKey(Options.K_Up)) movementVector.y += 1f;
        if (Input.GetKey(Options.K_Down)) movementVector.y -= 1f;
        if (Input.GetKey(Options.K_Left)) movementVector.x -= 1f;
        if (Input.GetKey(Options.K_Right)) movementVector.x += 1f;
        return movementVector.normalized;
    }

    public static bool GetButtonDown(ButtonAction buttonAction) {
        // The keyboard is checked first. If both devices press the action in the same frame, the
        // keyboard wins and the active device becomes or stays keyboard.
        if (Input.GetKeyDown(GetKey(buttonAction))) {
            SetActiveInput(false);
            return true;
        }
        if (Input.GetKeyDown(GetGamepadButton(buttonAction))) {
            SetActiveInput(true);
            return true;
        }
        return false;
    }

    /// <summary>
    /// The prompt icon for the button on the active device.
    /// </summary>
    public static Sprite GetSprite(ButtonAction buttonAction) {
        KeyCode keyCode = activeInputGamepad ? GetGamepadButton(buttonAction) : GetKey(buttonAction);
        // The KeyCode's enum name forms the resource path, for example Buttons/Joystick1Button0
        // for Dash on a gamepad.
        return Resources.Load<Sprite>("Buttons/" + keyCode);
    }

    private static void SetActiveInput(bool gamepad) {
        if (activeInputGamepad == gamepad) return;
        activeInputGamepad = gamepad;
        if (onChangeInput != null) onChangeInput();
    }

    private static KeyCode GetKey(ButtonAction buttonAction) {
        switch (buttonAction) {
            // An action without a case of its own falls back to the Attack_X key.
            default:
            case ButtonAction.Attack_X:         return Options.K_Attack_X;
            case ButtonAction.Attack_Y:         return Options.K_Attack_Y;
            case ButtonAction.Dash:             return Options.K_Dash;
            case ButtonAction.Counter:          return Options.K_Counter;
            case ButtonAction.Combo:            return Options.K_Combo;
            case ButtonAction.Menu_Select:      return Options.K_Menu_Select;
            case ButtonAction.Menu_Back:        return Options.K_Menu_Back;
            case ButtonAction.Menu_Action_1:    return Options.K_Menu_Action_1;
            case ButtonAction.Menu_Action_2:    return Options.K_Menu_Action_2;
            case ButtonAction.Menu_Up:          return Options.K_Menu_Up;
            case ButtonAction.Menu_Down:        return Options.K_Menu_Down;
            case ButtonAction.Menu_Left:        return Options.K_Menu_Left;
            case ButtonAction.Menu_Right:       return Options.K_Menu_Right;
        }
    }

    private static KeyCode GetGamepadButton(ButtonAction buttonAction) {
        switch (buttonAction) {
            default:
            // Several actions share a button: Dash and Menu_Select both use button 0, Counter and
            // Menu_Back button 1, Attack_X and Menu_Action_2 button 2, and Attack_Y and
            // Menu_Action_1 button 3. GetButtonDown reports each of them for the same press.
            case ButtonAction.Attack_X:         return KeyCode.Joystick1Button2;
            case ButtonAction.Attack_Y:         return KeyCode.Joystick1Button3;
            case ButtonAction.Dash:             return KeyCode.Joystick1Button0;
            case ButtonAction.Counter:          return KeyCode.Joystick1Button1;
            case ButtonAction.Combo:            return KeyCode.Joystick1Button5;
            case ButtonAction.Menu_Select:      return KeyCode.Joystick1Button0;
            case ButtonAction.Menu_Back:        return KeyCode.Joystick1Button1;
            case ButtonAction.Menu_Action_1:    return KeyCode.Joystick1Button3;
            case ButtonAction.Menu_Action_2:    return KeyCode.Joystick1Button2;
            // The pad's directions are axes, not buttons.
            case ButtonAction.Menu_Up:
            case ButtonAction.Menu_Down:
            case ButtonAction.Menu_Left:
            case ButtonAction.Menu_Right:       return KeyCode.None;
        }
    }

}
