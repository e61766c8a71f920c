/// <summary>
/// The enemy minion's animation: the sword swing warns, then hits; the stun rock leaves the hand; the end goes back to the minion.
/// </summary>
public class UnitAnimation_Minion : UnitAnimation_Base {

    public Enemy_Minion enemy;

    protected override void OnAnimTrigger(string trigger) {
        switch (trigger) {
            case "ATTACK_IMMINENT": enemy.Attack_Imminent(); break;
            case "SWORD_HIT": enemy.Attack_Hit(); break;
            case "THROW_STUNROCK": enemy.Trigger_Skill_StunRock(); break;
        }
    }

    protected override void OnAnimComplete(UnitAnim unitAnim) {
        enemy.OnAnimComplete(unitAnim.unitAnimType);
    }

}
