/// <summary>
/// The friendly shielder's animation: the shield bash hits; the end goes back to the shielder.
/// </summary>
public class UnitAnimation_FShielder : UnitAnimation_Base {

    public Friendly_Shielder enemy;

    protected override void OnAnimTrigger(string trigger) {
        switch (trigger) {
            case "SHIELD_BASH_HIT": enemy.Attack_Hit(); break;
        }
    }

    protected override void OnAnimComplete(UnitAnim unitAnim) {
        enemy.OnAnimComplete(unitAnim.unitAnimType);
    }

}
