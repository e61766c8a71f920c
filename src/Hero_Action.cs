using UnityEngine;

/// <summary>
/// A hero's active attack: it shows the attack cone toward the target, swings after a wind-up, and
/// the sword hit damages everyone of the other side inside the cone; after a short recovery Update
/// returns true. The hero hands it its animation events while it runs. The passive actions derive
/// from it and are updated every frame beside the active one: they never finish and only run down
/// their cooldown.
/// </summary>
public class Hero_Action {

    private enum State {
        Passive,
        WindUp,
        Swinging,
        Recovering,
    }

    private const float WIND_UP_TIME = .6f;
    private const float RECOVER_TIME = .8f;
    private const int SLASH_ANGLE = 90;
    private const float SLASH_DISTANCE = 35f;

    protected Hero hero;
    protected Hero_ActionInfo actionInfo;
    private UnitAnimation_Hero unitAnimation;
    private Vector3 aimDir;
    private State state;
    private float timer;
    protected float cooldownTimer;

    protected Hero_Action(Hero hero, Hero_ActionInfo.Type type) {
        this.hero = hero;
        this.actionInfo = new Hero_ActionInfo(type);
        state = State.Passive;
    }

    public Hero_Action(Hero hero, UnitAnimation_Hero unitAnimation, ITargetable target) : this(hero, Hero_ActionInfo.Type.Slash) {
        this.unitAnimation = unitAnimation;
        aimDir = (target.GetPosition() - hero.GetPosition()).normalized;
        state = State.WindUp;
        timer = WIND_UP_TIME;
        hero.ShowActiveSkill(actionInfo.type);
        hero.SetAttackAngle(SLASH_ANGLE, aimDir, SLASH_DISTANCE);
        unitAnimation.MovementDir(aimDir, UnitAnimType.Hero_Idle);
    }

    public Hero_ActionInfo GetActionInfo() {
        return actionInfo;
    }

    /// <summary>
    /// True once the action is over.
    /// </summary>
    public bool Update() {
        switch (state) {
            case State.Passive:
                cooldownTimer -= Time.deltaTime;
                return false;
            case State.WindUp:
                timer -= Time.deltaTime;
                if (timer <= 0f) {
                    state = State.Swinging;
                    unitAnimation.PlayAnimForced(UnitAnimType.Hero_Sword, aimDir);
                }
                return false;
            case State.Swinging:
                return false;
            default:
                timer -= Time.deltaTime;
                return timer <= 0f;
        }
    }

    public void OnAnimTrigger(string trigger) {
        if (trigger == "SWORD_HIT" && state == State.Swinging) {
            foreach (ITargetable target in Unit.GetUnitsInsideFovArea(hero.GetPosition(), aimDir, SLASH_ANGLE, SLASH_DISTANCE, !hero.IsEnemy())) {
                if (!target.IsDead()) {
                    target.Damage(hero, hero.GetDamageInfo());
                }
            }
        }
    }

    public void OnAnimComplete(UnitAnimType unitAnimType) {
        if (unitAnimType == UnitAnimType.Hero_Sword) {
            state = State.Recovering;
            timer = RECOVER_TIME;
            hero.HideAttackAngle();
            hero.HideActiveSkill();
            unitAnimation.PlayAnim(UnitAnimType.Hero_Idle);
        }
    }

    /// <summary>
    /// The slash can always be cancelled; its cone and icon go away.
    /// </summary>
    public bool TryCancelAction() {
        hero.HideAttackAngle();
        hero.HideActiveSkill();
        return true;
    }

}
