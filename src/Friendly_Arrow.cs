/*
 * Runs a ranged friendly unit. It picks a target, closes to firing range, backs away when the
 * target gets close, and shoots once it can stand still with a clear line to the target.
 * UpdateState is the per-frame state machine for the look, pursue and cancel states, and it passes
 * every other state to the base class. The state, target, attackTimer and runawayTimer fields
 * carry over between frames. UpdateState, RelocateAroundTarget and the callbacks FireArrow and
 * OnAnimComplete all read and change them. SetLevel scales speed, animation rate and health, then
 * rolls a new attack delay.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using Pathfinding;
using myNameSpace;
using Rewired;

public class Friendly_Arrow : Friendly  {

    /// <summary>
    /// Unit-specific state values added alongside the ones inherited from BaseState.
    /// </summary>
    private class State : BaseState {
        public const int Skill_TripleShot = 20;
    }

    protected override void Awake() {
        base.Awake();

        // Starting health for a unit that never has SetLevel called; SetLevel recomputes it.
        health = 2;
        healthButtons = new List<Player.GamepadButton>() { Player.GamepadButton.Y, Player.GamepadButton.Y };

        transform.GetComponent<UnitAnimation_FArrow>().enemy = this;

        SetBaseSpeed(30f);
    }

    public override void SetLevel(int level) {
        base.SetLevel(level);
        // Each level adds speed and animation rate. Level 1 gives speed 34.5, frame rate modifier
        // 1.3 and health 3. Level 2 gives 39, 1.6 and 2 + 2 + 1 = 5, counting the bonus below.
        SetBaseSpeed(30f + 4.5f * level);
        SetBaseFrameRateMod(1f + 0.3f * level);

        health = 2 + level;
        ResetAttackTimer();
        if (level >= 2) {
            health++;
        }
    }

    protected override void ResetAttackTimer() {
        if (Multiplayer.IsActive()) {
            // In multiplayer the delay is fixed, so every peer gets the same value without random
            // numbers: the enemy archer's midpoint. At level 1: (0.9 - 0.2 - 0.5) / 2 + 0.5 = 0.6.
            attackTimer = (0.9f - level * 0.2f - 0.5f) / 2 + 0.5f;
        } else {
            // The delay is random, from 0.4 seconds up to a bound that drops by 0.2 per level.
            // That is 0.4 to 0.7 at level 1 and 0.4 to 0.5 at level 2.
            attackTimer = UnityEngine.Random.Range(.4f, .9f - level * 0.2f);
        }
    }

    /// <summary>
    /// Maps generic animation kinds to the archer's own clips; a kind with no entry passes through
    /// unchanged.
    /// </summary>
    protected override UnitAnimType GetUnitAnimType(UnitAnimType unitAnimType) {

        switch (unitAnimType)
        {
            case UnitAnimType.Idle: return UnitAnimType.Arrow_Idle;
            case UnitAnimType.Walk: return UnitAnimType.Arrow_Walk;
            case UnitAnimType.Victory: return UnitAnimType.Arrow_Victory;
            case UnitAnimType.Attack: return UnitAnimType.Arrow_Attack;
        }

        return unitAnimType;
    }

    protected override void UpdateState() {
        
        switch (state)
        {
            // States without a case here, including the PauseMomentum set by RelocateAroundTarget,
            // run the base behaviour.
            default:
                base.UpdateState();
                return;

            case State.LookingForTarget:
                
                // A search runs only when no target is held, so a target kept from an earlier
                // state is reused.
                if (HasNoTarget()) {
                    SetTarget(FindTarget(null));
                }

                // Set back to normal mode
                if (HasNoTarget()) {
                    UpdateBehaviourType();
                } else {
                    runawayTimer = 0f;
                    state = State.AttackPursue;
                }

                break;

            case State.AttackPursue:

                if (IsTargetDead(target)) {

                    SetTarget(null);
                    
                } else {
                    // Takes target by ref because the timer-driven check may swap it for a better
                    // one before any distance is measured.
                    TryGetBetterTargetTimer(ref target);

                    Vector3 enemyDirection = (target.GetPosition() - transform.position);
                    Vector3 enemyDir = enemyDirection.normalized;

                    bool stopAndAttack = false;

                    // Beyond size + 150 the archer just walks in, with no raycast. For example, a
                    // size of 10 at distance 200 is past 160, so it keeps moving.
                    if (enemyDirection.magnitude > target.GetSize() + 150f)
                    {
                        visualUnit_Stopped.SetActive(false);
                        unitWalker.MoveToTestDistance(target.GetPosition());
                        unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), GetUnitAnimType(UnitAnimType.Walk));

                    } else {
                        // Casts a 2D ray toward the target, exactly as long as the gap. Hitting
                        // anything other than the target's transform counts as blocked, and the
                        // archer walks closer instead.
                        RaycastHit2D raycastHit2D = Physics2D.Raycast(GetPosition(), enemyDir, enemyDirection.magnitude);

                        if (raycastHit2D.collider == null || raycastHit2D.collider.transform == target.GetTransform())
                        {
                            // Backs away only while runawayTimer is under 3 seconds and the target
                            // is within size + 40. The walk goal lies on the line between them, 55
                            // units from the target on the archer's side.
                            if (runawayTimer < 3f && enemyDirection.magnitude < target.GetSize() + 40f)
                            {
                                visualUnit_Stopped.SetActive(false);
                                unitWalker.MoveToTestDistance(target.GetPosition() + -enemyDir * 55f);
                                unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), GetUnitAnimType(UnitAnimType.Walk));
                                // Time spent retreating adds up across frames. After 3 seconds in
                                // total on this target, backing away stays off until a new target
                                // is acquired.
                                runawayTimer += Time.deltaTime;

                                // A target within size + 20 ends backing away at once, and from
                                // the next frame the archer stops and fights. For example, size 10
                                // at distance 25 triggers this.
                                if (enemyDirection.magnitude < target.GetSize() + 20f)
                                {
                                    runawayTimer = 3f;
                                }

                            } else if (IsStopped())
                            {
                                // Only standing still, or being able to stop now, sets
                                // stopAndAttack; walking or retreating frames leave attackTimer
                                // untouched.
                                unitAnimation.MovementDir(enemyDir, GetUnitAnimType(UnitAnimType.Idle));
                                stopAndAttack = true;

                            } else if (TryStopMoving()) {
                                unitAnimation.MovementDir(enemyDir, GetUnitAnimType(UnitAnimType.Idle));
                                stopAndAttack = true;

                            } else {
                                // Relocate around target so a unit can stop in range
                                RelocateAroundTarget();
                                // This break leaves the whole switch, so the attack countdown
                                // below is skipped this frame.
                                break;
                            }
                            
                        } else {
                            visualUnit_Stopped.SetActive(false);
                            unitWalker.MoveToTestDistance(target.GetPosition());
                            unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), GetUnitAnimType(UnitAnimType.Walk));
                        }
                    }
                    
                    if (stopAndAttack && enemyDirection.magnitude < target.GetSize() + 160f)
                    {
                        attackTimer -= Time.deltaTime;
                        if (attackTimer <= 0f)
                        {
                            // The stop check runs again because the timer can expire on a frame
                            // where the unit is moving. If it cannot stop, it relocates instead of
                            // firing.
                            if (IsStopped()) {
                                Attack();
                                unitAnimation.MovementDir(enemyDir, GetUnitAnimType(UnitAnimType.Attack));

                            } else if (TryStopMoving()) {
                                Attack();
                                unitAnimation.MovementDir(enemyDir, GetUnitAnimType(UnitAnimType.Attack));

                            } else {
                                RelocateAroundTarget();
                                break;
                            }
                        }
                    }
                }
            
                break;

            // Keeps the attack aimed at the target. It aborts if the target dies, moves past size
            // + 180, or is hidden behind another collider.
            case State.CancelAttack:

                if (IsTargetDead(target))
                {
                    CancelAttack();
                    SetTarget(null);

                } else {
                    // The limit of size + 180 lets the target drift 30 units past the pursue range
                    // before the shot is cancelled.
                    if (Vector3.Distance(target.GetPosition(), transform.position) > target.GetSize() + 180f)
                    {
                        CancelAttack();

                    } else {
                        // Cancel when something blocks the line of sight
                        RaycastHit2D raycastHit2D = Physics2D.Raycast(GetPosition(), target.GetPosition() - GetPosition(), Vector3.Distance(target.GetPosition(), GetPosition()));
                        if (raycastHit2D.collider == null || raycastHit2D.collider.transform == target.GetTransform()) {
                            Vector3 enemyDirection = (target.GetPosition() - transform.position);
                            Vector3 enemyDir = enemyDirection.normalized;

                            // Turns the attack animation toward the target every frame while the
                            // cancel conditions are not met.
                            unitAnimation.UpdateAnimDir(enemyDir, GetUnitAnimType(UnitAnimType.Attack));
                        } else {
                            CancelAttack();
                        }
                    }
                }

                break;
        }
    }

    protected override int GetDeadBodyMaterial() {
        return 3;
    }

    /// <summary>
    /// Total seconds spent backing away from the current close target. It resets to 0 only when
    /// LookingForTarget acquires a target, and 3 or more disables backing away.
    /// </summary>
    private float runawayTimer;

    private void RelocateAroundTarget() {
        Vector3 findPos;
        // The search radius never drops below 100. At distance 60 the rings are 100, 84 and 68,
        // and at 150 they are 150, 134 and 118, each tried at offsets of 10, 20 and 30 either way.
        float distance = Mathf.Max(Vector3.Distance(GetPosition(), target.GetPosition()), 100f);
        if (TryRelocateAroundTarget(target, new float[] { distance, distance - 16f, distance - 32f }, new int[] { 10, 20, 30, -10, -20, -30 }, out findPos)) {
            // Found a position
            unitWalker.MoveToImmediate(findPos, () => state = State.AttackPursue);
            // The state becomes PauseMomentum after the move starts, so UpdateState defers to the
            // base class until the move callback sets AttackPursue.
            state = State.PauseMomentum;

        } else {
            // Failed to relocate, try a new target
            target.RemAttacker();
            // The old target drops this unit as an attacker and is passed to FindTarget; SetTarget
            // takes whatever comes back.
            SetTarget(FindTarget(target));
        }
    }

    /// <summary>
    /// Plays the firing sound on every peer, but spawns the projectile only when multiplayer is off
    /// or this instance has authority. A dead target cancels the attack and clears it instead.
    /// </summary>
    public void FireArrow() {

        if (!IsTargetDead(target))
        {
            Sound_Manager.PlaySound(Sound.Arrow_Fire, GetPosition(), null);

            if (Multiplayer.InactiveOrHasAuthority()) {
                Object_Arrow.Spawn(this, target, level, damageInfo);
            }
        } else {
            CancelAttack();
            SetTarget(null);
        }
    }

    /// <summary>
    /// Finishing the archer's attack animation returns it to AttackPursue; other animations are
    /// ignored.
    /// </summary>
    public void OnAnimComplete(UnitAnimType unitAnimtype) {
        switch (unitAnimtype)
        {
            case UnitAnimType.Arrow_Attack:
                state = State.AttackPursue;
                break;
        }
    }


    /// <summary>
    /// Uses the arrow entry of damageInfo whatever the attacker is; both overloads return the same
    /// amount.
    /// </summary>
    protected override int GetDamageAmount(ITargetable attacker, Damage_Info damageInfo) {
        int damageAmount = damageInfo.arrow;

        return damageAmount;
    }

    protected override int GetDamageAmount(ITargetableObject attackerObject, Damage_Info damageInfo) {
        int damageAmount = damageInfo.arrow;

        return damageAmount;
    }
}
