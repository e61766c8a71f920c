/// <summary>
/// The SuperSelf combo: for its effect's seconds (real time) any button takes a health button off
/// enemy units and heroes, which are shown on the effects camera, and the player's aim reaches further.
/// </summary>
public class Combo_SuperSelf {

    private static bool active;

    public static bool IsActive() {
        return active;
    }

    public Combo_SuperSelf(GameState.ComboInfo comboInfo) {
        float duration = ((float[])comboInfo.GetEffect(Player.Combo.SuperSelf))[0];
        SetActive(true);
        FunctionTimer.NewTimer(() => SetActive(false), duration, true);
    }

    private static void SetActive(bool set) {
        active = set;
        Unit.SetAllUnitsAnyHealthButton(set);
        Unit.SetAllUnitsLayerToEffectsCamera(set);
        Unit.SetAllUnitsHealthButtonsLayerToEffectsCamera(set);
        Hero.SetAllUnitsAnyHealthButton(true, set);
        Hero.SetAllUnitsLayerToEffectsCamera(true, set);
        Hero.SetAllUnitsHealthButtonsLayerToEffectsCamera(true, set);
    }

}
