using UnityEngine;

/// <summary>
/// The SuperSlash combo: the player sweeps across the field and every enemy unit and hero within
/// its effect's range of the player is struck; the footsteps, paused when it started, resume when
/// it ends.
/// </summary>
public class Combo_SuperSlash {

    public const float DURATION = 2.5f;

    public Combo_SuperSlash(GameState.ComboInfo comboInfo) {
        float range = (float)comboInfo.GetEffect(Player.Combo.SuperSlash);
        Unit.PlayerComboAttack(Player.instance.GetPosition(), Player.Combo.SuperSlash, new Vector3(1, 0), 360f, range);
        FunctionTimer.NewTimer(GameHandler.FootstepsSoundResume, DURATION, true);
    }

}
