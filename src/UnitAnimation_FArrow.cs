/// <summary>
/// The friendly archer's animation: the arrow is released; the end goes back to the archer.
/// </summary>
public class UnitAnimation_FArrow : UnitAnimation_Base {

    public Friendly_Arrow enemy;

    protected override void OnAnimTrigger(string trigger) {
        switch (trigger) {
            case "FIRE_ARROW": enemy.FireArrow(); break;
        }
    }

    protected override void OnAnimComplete(UnitAnim unitAnim) {
        enemy.OnAnimComplete(unitAnim.unitAnimType);
    }

}
