/// <summary>
/// Passive: a wrong button on the hero's sequence gives the hero back every button of the sequence.
/// </summary>
public class Hero_Action_Passive_ResetWrongButton : Hero_Action {

    public Hero_Action_Passive_ResetWrongButton(Hero hero) : base(hero, Hero_ActionInfo.Type.Passive_ResetWrongButton) {
    }

    public void PlayerHitWrongButton() {
        hero.ResetHealthButtons();
    }

}
