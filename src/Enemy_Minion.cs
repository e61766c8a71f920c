/*
 * Drives a melee enemy that walks up to its target and attacks once it is close and its timer has
 * run out. Buildings are approached at a point the building hands out through
 * GetUnitAttackPosition; other targets are approached by distance from their size. At level 2,
 * TryHandleSpecialSkills can cast a stun rock at a target within 80 units. The animation runs in
 * Attacking_Skill, Trigger_Skill_StunRock spawns the rock only in single player or with authority,
 * and OnAnimComplete returns the unit to Attacking. Each cast is broadcast so other machines
 * replay it through Multiplayer_SpecialSkill_Anim.
 */
using UnityEngine;
using System.Collections.Generic;
using System;


public class Enemy_Minion : Enemy {

    /// <summary>
    /// Seconds until the stun rock can be cast again. It starts at 0, so a level 2 unit can cast as
    /// soon as a target is in range, and each cast sets it to 4.
    /// </summary>
    private float skillStunRock_Cooldown;

    protected override void Awake() {
        base.Awake();
        
        damageInfo = new Damage_Info(20, 1, 1, 1, 1, 1);
        health = 3;
        healthButtons = new List<Player.GamepadButton> { Player.GamepadButton.X, Player.GamepadButton.X, Player.GamepadButton.X, };

        transform.GetComponent<UnitAnimation_Minion>().enemy = this;

        SetupVisualHealthButtons();
        SetBaseSpeed(35f);
    }

    /// <summary>
    /// At level 2: four X buttons, speed 35 + 5.25 × 2 = 45.5, frame rate modifier 1.4 and health
    /// 5. At level 1: speed 40.25, modifier 1.2 and health 4, with the three buttons from Awake
    /// redrawn.
    /// </summary>
    public override void SetLevel(int level) {
        base.SetLevel(level);
        if (level == 1) {
            SetupVisualHealthButtons();
        }
        if (level == 2) {
            healthButtons = new List<Player.GamepadButton> { Player.GamepadButton.X, Player.GamepadButton.X, Player.GamepadButton.X, Player.GamepadButton.X, };
            SetupVisualHealthButtons();
        }

        SetBaseSpeed(35f + 5.25f * level);
        SetBaseFrameRateMod(1f + .2f * level);
        health = 3 + level;

        ResetAttackTimer();
    }

    protected override void ResetAttackTimer() {
        // Online the timer is the midpoint of the offline range: 1.25 at level 0, 1.05 at level 1
        // and 0.85 at level 2.
        if (Multiplayer.IsActive()) {
            // Online match, fixed delayed time
            attackTimer = ((2f - level * .4f) - .5f) / 2f + .5f;
        } else {
            attackTimer = UnityEngine.Random.Range(.5f, 2f - level * .4f);   // Smaller timer = faster attack
        }
    }

    protected override UnitAnimType GetUnitAnimType(UnitAnimType unitAnimType) {
        switch (unitAnimType) {
            case UnitAnimType.Idle:       return UnitAnimType.Idle;
            case UnitAnimType.Walk:       return UnitAnimType.Walk;
            case UnitAnimType.Victory:    return UnitAnimType.Minion_Victory;
            case UnitAnimType.Attack:     return UnitAnimType.Minion_Attack;
        }
        return unitAnimType;
    }

    protected override void UpdateState() {
        // Runs before the switch so the cooldown falls in every state.
        TryHandleSpecialSkills_Timers();
        switch (state) {
            default:
                base.UpdateState();
                break;
            case State.Attacking:
                if (IsTargetDeadOrTooFar(target)) {
                    // Can't see target
                    SetTarget(null);
                } else {
                    if (TryHandleSpecialSkills()) {
                        // Special skills handled
                    } else {
                        TryGetBetterTargetTimer(ref target);

                        Vector3 targetDir = target.GetPosition() - transform.position;
                        Vector3 moveDir = targetDir.normalized;
                        // Building targets are approached at a rally point taken from the
                        // building; Building_Gate is asked with an extra true argument. Facing
                        // uses targetMoveDir, which points toward the building itself rather than
                        // the rally point.
                        if (target is Building) {
                            Vector3 rallyPosition;
                            if (target is Building_Gate) {
                                rallyPosition = (target as Building_Gate).GetUnitAttackPosition(this, true);
                            } else {
                                rallyPosition = (target as Building).GetUnitAttackPosition(this);
                            }
                            Vector3 targetMoveDir = moveDir;
                            targetDir = rallyPosition - transform.position;
                            moveDir = targetDir.normalized;

                            // The unit walks until within 7 units of the rally point, then holds
                            // there, stopping the walker if it is still moving.
                            if (targetDir.magnitude > 7f) {
                                visualUnit_Stopped.SetActive(false);
                                unitWalker.MoveToTestDistance(rallyPosition);
                                unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), GetUnitAnimType(UnitAnimType.Walk));
                            } else if (IsStopped()) {
                                unitAnimation.MovementDir(targetMoveDir, GetUnitAnimType(UnitAnimType.Idle));
                            } else {
                                StopMoving();   // make sure to stop walking
                                unitAnimation.MovementDir(targetMoveDir, GetUnitAnimType(UnitAnimType.Idle));
                            }

                            // The attack timer counts down only within 14 units of the rally
                            // point, so time spent walking up does not shorten the wait. Between 7
                            // and 14 units the unit counts down while still walking and forces a
                            // stop before attacking. Buildings never trigger a relocation.
                            if (targetDir.magnitude <= 14f) {
                                attackTimer -= Time.deltaTime;
                                if (attackTimer <= 0f) {
                                    // In attack range
                                    if (IsStopped()) {
                                        Attack();
                                        unitAnimation.MovementDir(targetMoveDir, GetUnitAnimType(UnitAnimType.Attack));
                                    } else {
                                        StopMoving();
                                        Attack();
                                        unitAnimation.MovementDir(targetMoveDir, GetUnitAnimType(UnitAnimType.Attack));
                                    }
                                }
                            }
                        } else {
                            // Other targets: walk until within 15 units past the target's size,
                            // then hold, or relocate if no stop is possible. The break skips the
                            // countdown for that frame.
                            if (targetDir.magnitude > target.GetSize() + 15f) {
                                visualUnit_Stopped.SetActive(false);
                                unitWalker.MoveToTestDistance(target.GetPosition());
                                unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), GetUnitAnimType(UnitAnimType.Walk));
                            } else if (IsStopped()) {
                                unitAnimation.MovementDir(moveDir, GetUnitAnimType(UnitAnimType.Idle));
                            } else if (TryStopMoving()) {
                                unitAnimation.MovementDir(moveDir, GetUnitAnimType(UnitAnimType.Idle));
                            } else {
                                RelocateAroundTarget();
                                break;
                            }

                            // Unlike with buildings, the countdown runs every frame here, walking
                            // or not. Attacks start within 30 units past the size, so a walking
                            // unit at 20 units past it stops and strikes at once if the timer has
                            // expired.
                            attackTimer -= Time.deltaTime;
                            if (targetDir.magnitude < target.GetSize() + 30f && attackTimer <= 0f) {
                                // In attack range
                                if (IsStopped()) {
                                    Attack();
                                    unitAnimation.MovementDir(moveDir, GetUnitAnimType(UnitAnimType.Attack));
                                } else if (TryStopMoving()) {
                                    Attack();
                                    unitAnimation.MovementDir(moveDir, GetUnitAnimType(UnitAnimType.Attack));
                                } else {
                                    RelocateAroundTarget();
                                    break;
                                }
                            }
                        }
                    }
                }
                break;
            // No per-frame work here. OnAnimComplete returns the unit to Attacking after
            // Minion_Attack or Minion_Skill_StunRock finishes.
            case State.Attacking_Skill:

                break;
        }
    }

    protected override int GetDeadBodyMaterial() {
        return 0;
    }

    private void TryHandleSpecialSkills_Timers() {
        skillStunRock_Cooldown -= Time.deltaTime;
    }

    /// <summary>
    /// A cast needs level 2, an expired cooldown, single player or authority, and a living target
    /// within 80 units. The direction is sent to other machines first. Then the cooldown is set,
    /// SpecialAttack is shown for 1 s, movement stops and the stun rock animation plays in
    /// Attacking_Skill.
    /// </summary>
    private bool TryHandleSpecialSkills() {
        if (level == 2) {
            // Can only use special attack on level 2
            if (skillStunRock_Cooldown <= 0f && Multiplayer.InactiveOrHasAuthority()) {
                // Cast stun rock!
                if (target != null && !target.IsDead()) {
                    Vector3 targetDir = target.GetPosition() - transform.position;
                    if (targetDir.magnitude <= 80f) {
                        // Is in range
                        Multiplayer_Both.Send_UnitData_ServerOnly(new Network_UnitSimpleAction(this, Network_UnitSimpleAction.Type.SpecialSkill_Minion_Anim, new Multiplayer.Network_ExtraData_Vector2(targetDir)));
                        skillStunRock_Cooldown = 4f;

                        transform.Find("SpecialAttack").gameObject.SetActive(true);
                        // The null checks skip hiding if the unit was destroyed within that
                        // second.
                        FunctionTimer.NewTimer(() => {
                            if (this != null && transform != null)
                                transform.Find("SpecialAttack").gameObject.SetActive(false);
                        }, 1f);

                        StopMoving();
                        state = State.Attacking_Skill;
        
                        Vector3 moveDir = targetDir.normalized;
                        unitAnimation.PlayAnim(UnitAnimType.Minion_Skill_StunRock, moveDir);

                        return true; // Stun Rock will be fired
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// If the target died or is gone by the time of the cast, a unit from GetFriendlyTarget within
    /// 100 units is taken, passing the old target, and the state stays Attacking_Skill. The rock
    /// spawns only when a living target remains, and only in single player or with authority.
    /// </summary>
    public void Trigger_Skill_StunRock() {
        if (target == null || target.IsDead()) {
            SetTarget(GetFriendlyTarget(GetPosition(), 100f, target, b_IgnoreTargetsBehindWalls));
            state = State.Attacking_Skill;
        }
        if (target != null && !target.IsDead()) {
            if (Multiplayer.InactiveOrHasAuthority()) {
                // Can do damage, only spawn stun rock if Single Player or Authority
                Object_StunRock.Spawn(this, target);
            }
        }
    }
    /// <summary>
    /// Replays a cast received over the network, using the sent direction. It applies the same
    /// cooldown, 1 s SpecialAttack display, stop and animation as TryHandleSpecialSkills, without
    /// range or authority checks.
    /// </summary>
    public void Multiplayer_SpecialSkill_Anim(Vector3 targetDir) {
        skillStunRock_Cooldown = 4f;

        transform.Find("SpecialAttack").gameObject.SetActive(true);
        FunctionTimer.NewTimer(() => {
            if (this != null && transform != null)
                transform.Find("SpecialAttack").gameObject.SetActive(false);
        }, 1f);

        StopMoving();
        state = State.Attacking_Skill;
        
        Vector3 moveDir = targetDir.normalized;
        unitAnimation.PlayAnim(UnitAnimType.Minion_Skill_StunRock, moveDir);
    }

    public void Multiplayer_SpecialSkill_FireRock(ITargetable target) {
    }


    /// <summary>
    /// Tries fixed radii of 10, 14 and 18 units around the target, at 45 degree steps either way up
    /// to 180. While walking there the state is Attacking_Relocate, and arrival restores Attacking.
    /// If no spot fits, the unit drops out as this target's attacker and asks FindTarget for
    /// another.
    /// </summary>
    private void RelocateAroundTarget() {
        Vector3 relocatePosition;
        
        if (TryRelocateAroundTarget(target, new float[] { 10, 14, 18 }, new int[] { 45, -45, 90, -90, 135, -135, 180 }, out relocatePosition)) {
            // Found a position to move to
            unitWalker.MoveToImmediate(relocatePosition, () => {
                state = State.Attacking;
            });
            state = State.Attacking_Relocate;
        } else {
            target.RemAttacker();
            SetTarget(FindTarget(target));  // target is blocked
        }
    }

    public void OnAnimComplete(UnitAnimType unitAnimtype) {
        switch (unitAnimtype) {
            case UnitAnimType.Minion_Attack:
                if (IsDead()) {
                    return;
                }
                state = State.Attacking;
                break;

            case UnitAnimType.Minion_Skill_StunRock:
                if (IsDead()) {
                    return;
                }
                state = State.Attacking;
                // The idle animation is started explicitly after the stun rock, but not after a
                // normal attack.
                unitAnimation.PlayAnim(GetUnitAnimType(UnitAnimType.Idle));
                break;
        }
    }
    
    /// <summary>
    /// A counter during the cast hides SpecialAttack right away; the cooldown set when the cast
    /// began stays in place.
    /// </summary>
    public override void GetCountered() {
        if (state == State.Attacking_Skill) {
            transform.Find("SpecialAttack").gameObject.SetActive(false);
        }
        base.GetCountered();
    }
    public override int GetCounterPriority() {
        if (state == State.Attacking_Skill) {
            // Using skill, counter attack highest priority
            return 50;
        } else {
            return base.GetCounterPriority();
        }
    }

    protected override int GetDamageAmount(ITargetable attacker, Damage_Info damageInfo) {
        int damageAmount = damageInfo.minion;
        return damageAmount;
    }

    /// <summary>
    /// Against objects, the minion field of the incoming Damage_Info applies, plus 1 when the
    /// object is an Object_Arrow. Against units there is no extra point.
    /// </summary>
    protected override int GetDamageAmount(ITargetableObject attackerObject, Damage_Info damageInfo) {
        int damageAmount = damageInfo.minion;
        if (attackerObject is Object_Arrow) {
            damageAmount += 1;
        }
        return damageAmount;
    }

    private class State : BaseState {
        // Auto
        public const int Skill_StunRock = 20;
    }
}
