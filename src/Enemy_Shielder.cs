using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Enemy shield-bearer, the enemy side of Friendly_Shielder: it chases its target and bashes it,
/// or bashes a building from its attack slot; the player kills it with Y, X, X.
/// </summary>
public class Enemy_Shielder : Enemy {

    protected override void Awake() {
        base.Awake();

        damageInfo = new Damage_Info(20, 1, 1, 1, 1, 1);
        health = 4;
        healthButtons = new List<Player.GamepadButton> { Player.GamepadButton.Y, Player.GamepadButton.X, Player.GamepadButton.X, };

        // The prefab's plain UnitAnimation hands its events to these callbacks.
        unitAnimation.onAnimTrigger = (string trigger) => {
            if (trigger == "SHIELD_BASH_HIT") Attack_Hit();
        };
        unitAnimation.onAnimComplete = (UnitAnim unitAnim) => {
            if (unitAnim.unitAnimType == UnitAnimType.Shielder_Attack && !IsDead()) state = BaseState.Attacking;
        };

        SetupVisualHealthButtons();
        SetBaseSpeed(28f);
    }

    public override void SetLevel(int level) {
        base.SetLevel(level);
        SetBaseSpeed(28f + 5.6f * level);
        SetBaseFrameRateMod(1f + .2f * level);
        health = 4 + level;
        ResetAttackTimer();
    }

    protected override UnitAnimType GetUnitAnimType(UnitAnimType unitAnimType) {
        switch (unitAnimType) {
            case UnitAnimType.Idle:       return UnitAnimType.Shielder_Idle;
            case UnitAnimType.Walk:       return UnitAnimType.Shielder_Walk;
            case UnitAnimType.Victory:    return UnitAnimType.Shielder_Victory;
            case UnitAnimType.Attack:     return UnitAnimType.Shielder_Attack;
        }
        return unitAnimType;
    }

    /// <summary>
    /// Walks within 15 of a unit's edge (within 7 of a building's slot), stops, and bashes once the
    /// attack timer runs out within 30 of the unit's edge (14 of the slot).
    /// </summary>
    protected override void UpdateState() {
        if (state != BaseState.Attacking) {
            base.UpdateState();
            return;
        }
        if (IsTargetDeadOrTooFar(target)) {
            SetTarget(null);
            return;
        }
        TryGetBetterTargetTimer(ref target);
        Vector3 faceDir = (target.GetPosition() - transform.position).normalized;
        Vector3 attackPosition = target.GetPosition();
        float stopDistance = target.GetSize() + 15f;
        float attackDistance = target.GetSize() + 30f;
        if (target is Building) {
            attackPosition = target is Building_Gate ? (target as Building_Gate).GetUnitAttackPosition(this, true) : (target as Building).GetUnitAttackPosition(this);
            stopDistance = 7f;
            attackDistance = 14f;
        }
        float distance = Vector3.Distance(attackPosition, transform.position);
        if (distance > stopDistance) {
            visualUnit_Stopped.SetActive(false);
            unitWalker.MoveToTestDistance(attackPosition);
            unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), GetUnitAnimType(UnitAnimType.Walk));
        } else if (IsStopped() || TryStopMoving() || target is Building) {
            StopMoving();
            unitAnimation.MovementDir(faceDir, GetUnitAnimType(UnitAnimType.Idle));
        } else {
            RelocateAroundTarget();
            return;
        }
        attackTimer -= Time.deltaTime;
        if (distance < attackDistance && attackTimer <= 0f) {
            Attack();
            unitAnimation.MovementDir(faceDir, GetUnitAnimType(UnitAnimType.Attack));
        }
    }

    private void RelocateAroundTarget() {
        Vector3 relocatePosition;
        if (TryRelocateAroundTarget(target, new float[] { 10, 14, 18 }, new int[] { 45, -45, 90, -90, 135, -135, 180 }, out relocatePosition)) {
            unitWalker.MoveToImmediate(relocatePosition, () => {
                state = BaseState.Attacking;
            });
            state = BaseState.Attacking_Relocate;
        } else {
            target.RemAttacker();
            SetTarget(FindTarget(target));
        }
    }

    protected override int GetDamageAmount(ITargetable attacker, Damage_Info damageInfo) {
        return damageInfo.shielder;
    }

    protected override int GetDamageAmount(ITargetableObject attackerObject, Damage_Info damageInfo) {
        return damageInfo.shielder;
    }

    /// <summary>
    /// Client-side mirror of the shielder's skill: it stops and bashes toward the given direction.
    /// </summary>
    public void Multiplayer_SpecialSkill_Anim(Vector3 dir) {
        StopMoving();
        unitAnimation.PlayAnim(UnitAnimType.Shielder_Attack, dir.normalized);
    }

}
