using UnityEngine;

/// <summary>
/// The SuperSlash combo's sweep across the field, shown on the effects camera, whose view follows
/// the local player: it strikes every enemy unit and hero within the effect's range of him; the
/// footsteps, paused when it started, resume once it is over.
/// </summary>
public class Combo_SuperSlash {

    private const float DURATION = 2.5f;

    public Combo_SuperSlash(GameState.ComboInfo comboInfo) {
        float range = (float)comboInfo.GetEffect(Player.Combo.SuperSlash);
        Unit.PlayerComboAttack(Player.instance.GetPosition(), Player.Combo.SuperSlash, new Vector3(1, 0), 360f, range);
        FunctionTimer.NewTimer(GameHandler.FootstepsSoundResume, DURATION, true);
    }

}
