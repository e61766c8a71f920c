/*
 * Runs a melee friendly unit that walks up to its target and hits it once an attack delay runs
 * out. UpdateState handles only AttackPursue and hands every other state, including the target
 * search, to the base class. Buildings are approached at a position the building supplies, while
 * units are approached directly. When the minion cannot stop in range, RelocateAroundTarget sends
 * it to another spot or drops the target. SetLevel scales speed, animation rate, health and attack
 * delay, and the GetDamageAmount overloads pick an amount from Damage_Info per attacker.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using Pathfinding;
using myNameSpace;
using Rewired;

public class Friendly_Minion : Friendly  {

    private class State : BaseState {
        public const int Skill_StunRock = 20;
    }

    protected override void Awake() {
        base.Awake();

        health = 3;
        healthButtons = new List<Player.GamepadButton>() { Player.GamepadButton.X, Player.GamepadButton.X };

        // Gives the animation component a reference back to this unit.
        transform.GetComponent<UnitAnimation_FMinion>().enemy = this;

        SetBaseSpeed(35f);
    }

    public override void SetLevel(int level) {
        base.SetLevel(level);
        // Level 1 gives speed 40.25, frame rate modifier 1.3 and health 4. Level 2 gives 45.5, 1.6
        // and 3 + 2 + 1 = 6.
        SetBaseSpeed(35f + 5.25f * level);
        SetBaseFrameRateMod(1f + 0.3f * level);

        health = 3 + level;
        ResetAttackTimer();
        if (level >= 2) {
            health++;
        }
    }

    protected override void ResetAttackTimer() {
        if (Multiplayer.IsActive()) {
            // The fixed multiplayer delay needs no random numbers. Level 0 gives 1.5 / 2 + 0.5 =
            // 1.25, and level 1 gives (2 - 0.4 - 0.5) / 2 + 0.5 = 1.05.
            attackTimer = (2f - level * 0.4f - 0.5f) / 2 + 0.5f;
        } else {
            // The random delay starts at 0.4, and its upper bound drops by 0.55 per level, for
            // example to 1.45 at level 1.
            attackTimer = UnityEngine.Random.Range(.4f, 2f - level * 0.55f);
        }
    }

    
    /// <summary>
    /// Idle and Walk keep their generic clips; only Victory and Attack get minion-specific ones.
    /// </summary>
    protected override UnitAnimType GetUnitAnimType(UnitAnimType unitAnimType) {

        switch (unitAnimType)
        {
            case UnitAnimType.Idle:
                return UnitAnimType.Idle;
            case UnitAnimType.Walk:
                return UnitAnimType.Walk;
            case UnitAnimType.Victory:
                return UnitAnimType.Minion_Victory;
            case UnitAnimType.Attack:
                return UnitAnimType.Minion_Attack;
        }

        return unitAnimType;
    }

    protected override void UpdateState() {

        switch (state)
        {
            // States without a case here, LookingForTarget among them, run the base behaviour.
            default:
                base.UpdateState();
                return;

            case State.AttackPursue:

                if (IsTargetDead(target)) {

                    SetTarget(null);
                    
                } else {
                    TryGetBetterTargetTimer(ref target);

                    Vector3 enemyDirection = (target.GetPosition() - transform.position);
                    Vector3 enemyDir = enemyDirection.normalized;

                    // Buildings are attacked from a position the building hands out; gates are
                    // asked with an extra true argument.
                    if (target is Building) {
                        
                        Vector3 attackPosition;

                        if (target is Building_Gate) {
                            attackPosition = (target as Building_Gate).GetUnitAttackPosition(this, true);
                        } else {
                            attackPosition = (target as Building).GetUnitAttackPosition(this);
                        }

						// The direction to the building's own position is kept for facing.
						// enemyDirection is then recomputed toward the attack position for the
						// distance checks.
						Vector3 dirToCenter = enemyDir;
                        enemyDirection = attackPosition - transform.position;
                        enemyDir = enemyDirection.normalized;

                        // More than 7 units from the attack position, the minion walks there.
                        // Within 7 it stops, forced with StopMoving rather than TryStopMoving.
                        if (enemyDirection.magnitude > 7f)
                        {
                            visualUnit_Stopped.SetActive(false);
                            unitWalker.MoveToTestDistance(attackPosition);
                            unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), GetUnitAnimType(UnitAnimType.Walk));

                        } else if (IsStopped())
                        {
                            unitAnimation.MovementDir(dirToCenter, GetUnitAnimType(UnitAnimType.Idle));

                        } else {
                            StopMoving();
                            unitAnimation.MovementDir(dirToCenter, GetUnitAnimType(UnitAnimType.Idle));
                        }

                        // The countdown uses a wider 14-unit radius. A minion 10 units away is
                        // still walking but counting down, and when the timer expires it stops and
                        // swings.
                        if (enemyDirection.magnitude <= 14f)
                        {
                            attackTimer -= Time.deltaTime;
                            if (attackTimer <= 0f)
                            {
                                if (IsStopped()) {
                                    Attack();
                                    unitAnimation.MovementDir(dirToCenter, GetUnitAnimType(UnitAnimType.Attack));
                                } else {
                                    StopMoving();
                                    Attack();
                                    unitAnimation.MovementDir(dirToCenter, GetUnitAnimType(UnitAnimType.Attack));
                                }
                            }
                        }

                    } else {
                        // Against units, the walk threshold is size + 15 but the countdown runs
                        // out to size + 30. For example, size 10 at distance 35 walks and counts
                        // down on the same frame.
                        if (enemyDirection.magnitude > target.GetSize() + 15f)
                        {
                            visualUnit_Stopped.SetActive(false);
                            unitWalker.MoveToTestDistance(target.GetPosition());
                            unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), GetUnitAnimType(UnitAnimType.Walk));

                        } else if (IsStopped()) {
                            unitAnimation.MovementDir(enemyDir, GetUnitAnimType(UnitAnimType.Idle));

                        } else if (TryStopMoving()) {
                            unitAnimation.MovementDir(enemyDir, GetUnitAnimType(UnitAnimType.Idle));

                        } else {
                            // Relocate around target so a unit can stop in range
                            RelocateAroundTarget();
                            // This break leaves the switch, so the countdown is skipped on a
                            // relocating frame.
                            break;
                        }
                        
                        if (enemyDirection.magnitude < target.GetSize() + 30f)
                        {
                            attackTimer -= Time.deltaTime;
                            if (attackTimer <= 0f)
                            {
                                // The stop check runs again because the timer may expire while the
                                // minion is still walking inside the countdown range.
                                if (IsStopped()) {
                                    Attack();
                                    unitAnimation.MovementDir(enemyDir, GetUnitAnimType(UnitAnimType.Attack));

                                } else if (TryStopMoving())  {
                                    Attack();
                                    unitAnimation.MovementDir(enemyDir, GetUnitAnimType(UnitAnimType.Attack));

                                } else {
                                    RelocateAroundTarget();
                                    break;
                                }
                            }
                        }
                    }
                }
            
                break;
        }
    }

    protected override int GetDeadBodyMaterial() {
        return 3;
    }

    private void RelocateAroundTarget() {
        // Candidate spots lie on rings 10, 14 and 18 units out, tried at offsets of 45, -45, 90,
        // -90, 135, -135 and 180.
        float[] distances = new float[] { 10, 14, 18 };
        int[] switchStyleAngles = new int[] { 45, -45, 90, -90, 135, -135, 180 };

        Vector3 findPos;
        if (TryRelocateAroundTarget(target, distances, switchStyleAngles, out findPos)) {
            // Found a position
            unitWalker.MoveToImmediate(findPos, () => state = State.AttackPursue);
            // PauseMomentum holds until the move callback restores AttackPursue; meanwhile
            // UpdateState falls to the base class.
            state = State.PauseMomentum;

        } else {
            // Failed to relocate, try a new target
            target.RemAttacker();
            // The target drops this unit as an attacker and is then handed to FindTarget for a
            // replacement.
            SetTarget(FindTarget(target));
        }
    }

    /// <summary>
    /// Only the end of the minion attack clip returns it to pursuit.
    /// </summary>
    public void OnAnimComplete(UnitAnimType unitAnimtype) {
        switch (unitAnimtype)
        {
            case UnitAnimType.Minion_Attack:
                state = State.AttackPursue;
                break;
        }
    }

    protected override int GetDamageAmount(ITargetable attacker, Damage_Info damageInfo) {
        int damageAmount = damageInfo.minion;

        return damageAmount;
    }

    /// <summary>
    /// A hit from an Object_Arrow adds one to the minion entry, so 1 becomes 2; other objects use
    /// the entry as is.
    /// </summary>
    protected override int GetDamageAmount(ITargetableObject attackerObject, Damage_Info damageInfo) {
        int damageAmount = damageInfo.minion;

        if (attackerObject is Object_Arrow) {
            damageAmount += 1;
        }
        return damageAmount;
    }
}
