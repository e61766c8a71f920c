using UnityEngine;

/// <summary>
/// Passive: when the player presses a wrong button on the hero's sequence, the hero strikes back at
/// the player if the player is within reach, at most once per cooldown.
/// </summary>
public class Hero_Action_Passive_RiposteWrongButton : Hero_Action {

    private const float COOLDOWN = 2f;
    private const float REACH = 40f;

    public Hero_Action_Passive_RiposteWrongButton(Hero hero) : base(hero, Hero_ActionInfo.Type.Passive_RiposteWrongButton) {
    }

    public void PlayerHitWrongButton() {
        if (cooldownTimer > 0f || hero.IsDead() || Player.instance.IsDead()) return;
        if (Vector3.Distance(hero.GetPosition(), Player.instance.GetPosition()) > REACH) return;
        cooldownTimer = COOLDOWN;
        Player.instance.Damage(hero, hero.GetDamageInfo());
    }

}
