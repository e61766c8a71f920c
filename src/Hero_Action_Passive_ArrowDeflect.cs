using UnityEngine;

/// <summary>
/// Passive: the hero turns back the other side's arrows that come within 20 units; after a
/// deflection it needs a moment before it can deflect again.
/// </summary>
public class Hero_Action_Passive_ArrowDeflect : Hero_Action {

    private const float COOLDOWN = 1.5f;
    private const float DEFLECT_DISTANCE = 20f;

    public Hero_Action_Passive_ArrowDeflect(Hero hero) : base(hero, Hero_ActionInfo.Type.Passive_ArrowDeflect) {
    }

    public void TryDeflectArrows() {
        if (cooldownTimer > 0f) return;
        foreach (Object_Arrow arrow in Object_Arrow.instanceList) {
            if (arrow.IsFromEnemy() == hero.IsEnemy() || !arrow.CanBeCountered()) continue;
            if (Vector3.Distance(arrow.GetPosition(), hero.GetPosition()) < DEFLECT_DISTANCE) {
                arrow.GetCountered();
                cooldownTimer = COOLDOWN;
            }
        }
    }

}
