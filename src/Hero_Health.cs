using System.Collections.Generic;

/// <summary>
/// A hero's button-sequence health: the player's hits must follow the sequence, one button a hit;
/// once every button is taken the sequence is depleted and the hero loses one combo's worth of health.
/// </summary>
public class Hero_Health {

    public List<Player.GamepadButton> healthButtonsTotal;
    private int depletedAmount;

    public Hero_Health(List<Player.GamepadButton> healthButtonsTotal) {
        this.healthButtonsTotal = healthButtonsTotal;
        depletedAmount = 0;
    }

    /// <summary>
    /// Takes the next button when it matches (All matches any); false on a wrong button or when depleted.
    /// </summary>
    public bool Damage(Player.GamepadButton gamepadButton) {
        if (IsDepleted()) return false;
        if (gamepadButton == Player.GamepadButton.All || gamepadButton == healthButtonsTotal[depletedAmount]) {
            depletedAmount++;
            return true;
        }
        return false;
    }

    public bool IsDepleted() {
        return depletedAmount >= healthButtonsTotal.Count;
    }

    public void ResetHealthButtons() {
        depletedAmount = 0;
    }

    /// <summary>
    /// Taken buttons are faded, the pending ones opaque; the first opaque one is the next to press.
    /// </summary>
    public float[] GetHealthButtonsAlpha() {
        float[] alpha = new float[healthButtonsTotal.Count];
        for (int i = 0; i < alpha.Length; i++) {
            alpha[i] = i < depletedAmount ? .3f : 1f;
        }
        return alpha;
    }

}
