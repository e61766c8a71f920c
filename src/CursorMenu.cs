using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A cursor over a window's entries: the menu keys move it along the links each entry names
/// (-1 for none), Menu_Select confirms and Menu_Action_2 runs the entry's onRight ("previous").
/// </summary>
public class CursorMenu {

    private class CursorAction {
        public int up, down, left, right;
        public CursorAction actionUp, actionDown, actionLeft, actionRight;
        public MyUtils.DelVoid onDeselect, onSelect, onConfirm, onRight;
    }

    /// <summary>While false, Update ignores input (a modal window has the keys).</summary>
    public bool active = true;

    private Dictionary<int, CursorAction> actionDic = new Dictionary<int, CursorAction>();
    private CursorAction firstAction;
    private CursorAction selectedAction;
    private int selectFrame = -1;

    /// <summary>Every caller passes null for onLeft.</summary>
    public void AddCursorAction(int id, int up, int down, int left, int right, MyUtils.DelVoid onDeselect, MyUtils.DelVoid onSelect, MyUtils.DelVoid onConfirm, MyUtils.DelVoid onLeft = null, MyUtils.DelVoid onRight = null) {
        CursorAction action = new CursorAction { up = up, down = down, left = left, right = right, onDeselect = onDeselect, onSelect = onSelect, onConfirm = onConfirm, onRight = onRight };
        actionDic[id] = action;
        if (firstAction == null) firstAction = action;
    }

    /// <summary>Resolves the linked ids into entries, once every entry is added.</summary>
    public void SetupDirections() {
        foreach (CursorAction action in actionDic.Values) {
            action.actionUp = GetAction(action.up);
            action.actionDown = GetAction(action.down);
            action.actionLeft = GetAction(action.left);
            action.actionRight = GetAction(action.right);
        }
    }

    private CursorAction GetAction(int id) {
        CursorAction action;
        actionDic.TryGetValue(id, out action);
        return action;
    }

    public void SelectFirstAction() {
        Select(firstAction);
        // A window that a key opens does not act on that key in the same frame.
        if (Input.anyKeyDown) selectFrame = Time.frameCount;
    }

    private void Select(CursorAction action) {
        if (selectedAction != null) selectedAction.onDeselect();
        selectedAction = action;
        selectedAction.onSelect();
    }

    public void Update() {
        if (!active || selectFrame == Time.frameCount) return;
        if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Up)) Move(selectedAction.actionUp);
        else if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Down)) Move(selectedAction.actionDown);
        else if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Left)) Move(selectedAction.actionLeft);
        else if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Right)) Move(selectedAction.actionRight);
        else if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Select)) selectedAction.onConfirm();
        else if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Action_2) && selectedAction.onRight != null) selectedAction.onRight();
    }

    /// <summary>Moves to the linked entry, if there is one that way.</summary>
    private void Move(CursorAction action) {
        if (action != null) Select(action);
    }

}
