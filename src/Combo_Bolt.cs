using UnityEngine;

/// <summary>
/// The Bolt combo: a bolt from the caster along the aim that strikes every enemy unit and hero in
/// its path; the effect's first value is the bolt's length, its last the width of its path in degrees.
/// </summary>
public class Combo_Bolt {

    public Combo_Bolt(ITargetable caster, Vector3 aimDir, GameState.ComboInfo comboInfo) {
        float[] effect = (float[])comboInfo.GetEffect(Player.Combo.Bolt);
        Unit.PlayerComboAttack(caster.GetPosition(), Player.Combo.Bolt, aimDir, effect[3], effect[0]);
    }

}
