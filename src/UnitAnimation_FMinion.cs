/// <summary>
/// The friendly minion's animation: the sword swing hits; the end goes back to the minion.
/// </summary>
public class UnitAnimation_FMinion : UnitAnimation_Base {

    public Friendly_Minion enemy;

    protected override void OnAnimTrigger(string trigger) {
        switch (trigger) {
            case "SWORD_HIT": enemy.Attack_Hit(); break;
        }
    }

    protected override void OnAnimComplete(UnitAnim unitAnim) {
        enemy.OnAnimComplete(unitAnim.unitAnimType);
    }

}
