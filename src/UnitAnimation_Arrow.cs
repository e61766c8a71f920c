/// <summary>
/// The enemy archer's animation: the draw warns, then the arrow is released; the end goes back to the archer.
/// </summary>
public class UnitAnimation_Arrow : UnitAnimation_Base {

    public Enemy_Arrow enemy;

    protected override void OnAnimTrigger(string trigger) {
        switch (trigger) {
            case "ATTACK_IMMINENT": enemy.Attack_Imminent(); break;
            case "FIRE_ARROW": enemy.FireArrow(); break;
        }
    }

    protected override void OnAnimComplete(UnitAnim unitAnim) {
        enemy.OnAnimComplete(unitAnim.unitAnimType);
    }

}
