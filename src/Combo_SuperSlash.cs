using UnityEngine;

/// <summary>
/// The SuperSlash combo's sweep across the field, shown on the effects camera: the caster's
/// animation calls Strike, which hits every enemy unit and hero within the effect's range; the
/// footsteps, paused when it started, resume once it is over.
/// </summary>
public class Combo_SuperSlash {

    private const float DURATION = 2.5f;

    private float range;

    public Combo_SuperSlash(GameState.ComboInfo comboInfo) {
        range = (float)comboInfo.GetEffect(Player.Combo.SuperSlash);
        FunctionTimer.NewTimer(GameHandler.FootstepsSoundResume, DURATION, true);
    }

    public void Strike(Vector3 position) {
        Unit.PlayerComboAttack(position, Player.Combo.SuperSlash, new Vector3(1, 0), 360f, range);
    }

}
