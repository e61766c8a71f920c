/*
 * Drives a ranged enemy that closes in on its target, keeps a gap from it and fires once it is
 * stopped within range. Each frame UpdateState first ticks the skill cooldown, then acts on the
 * current state: finding a target, moving and shooting in Attacking, or holding aim in
 * Attacking_AttackingFromAfar. At level 2, TryHandleSpecialSkills can take over an Attacking frame
 * for a three-shot volley. The shots are chained through OnAnimComplete, which returns the unit to
 * Attacking after each Arrow_Attack animation. FireArrow spawns the projectile only in single
 * player or with network authority, and volley steps are broadcast so other machines can replay
 * the animations.
 */
using UnityEngine;
using System.Collections.Generic;

public class Enemy_Arrow : Enemy {
    
    /// <summary>
    /// Seconds spent backing away from the current target. It is reset to 0 whenever a new target
    /// is taken in Attacking_Find_Target, and once it reaches 3 the unit stops backing off.
    /// </summary>
    private float runawayTimer;

    /// <summary>
    /// Counts down every frame. The volley can start once it is at or below zero, and
    /// Skill_TripleShot_Reset sets it to 6.
    /// </summary>
    private float skillTripleShot_Cooldown;
    /// <summary>
    /// Number of volley shots taken so far, 1 or 2 between calls; the third shot resets it to 0.
    /// </summary>
    private int skillTripleShot_State;
    /// <summary>
    /// Targets picked during the current volley. The list is passed to GetFriendlyTarget when later
    /// shots are chosen and is cleared on reset.
    /// </summary>
    private List<ITargetable> skillTripleShot_TargetList;

    protected override void Awake() {
        base.Awake();
        
        // These are assigned after base.Awake, so these values are the ones left in place.
        damageInfo = new Damage_Info(15, 1, 1, 1, 1, 1);
        health = 2;
        healthButtons = new List<Player.GamepadButton> { Player.GamepadButton.Y, Player.GamepadButton.Y, Player.GamepadButton.Y, };

        skillTripleShot_TargetList = new List<ITargetable>();

        transform.GetComponent<UnitAnimation_Arrow>().enemy = this;

        // Called after healthButtons is assigned, as SetLevel also does, so the visible buttons
        // follow the list.
        SetupVisualHealthButtons();
        SetBaseSpeed(30f);
    }

    /// <summary>
    /// Applies level scaling after base.SetLevel. At level 2: four Y buttons, speed 30 + 4.5 × 2 =
    /// 39, frame rate modifier 1.4 and health 4. At level 1 the three Y buttons from Awake are
    /// redrawn, with speed 34.5, modifier 1.2 and health 3.
    /// </summary>
    public override void SetLevel(int level) {
        base.SetLevel(level);

        if (level == 1) {
            SetupVisualHealthButtons();
        }

        if (level == 2) {
            healthButtons = new List<Player.GamepadButton> { Player.GamepadButton.Y, Player.GamepadButton.Y, Player.GamepadButton.Y, Player.GamepadButton.Y, };
            SetupVisualHealthButtons();
        }

        SetBaseSpeed(30f + 4.5f * level);
        SetBaseFrameRateMod(1f + .2f * level);
        health = 2 + level;

        // Rerolled here because the timer's range shrinks with level.
        ResetAttackTimer();
    }

    protected override void ResetAttackTimer() {
        // Online the timer is the midpoint of the offline range, so no random roll is involved. At
        // level 1, ((0.9 − 0.2) − 0.5) / 2 + 0.5 = 0.6, halfway between 0.5 and 0.7.
        if (Multiplayer.IsActive()) {
            // Online match, fixed delayed time
            attackTimer = ((.9f - level * .2f) - .5f) / 2f + .5f;
        } else {
            // Random.Range with float bounds includes both ends; at level 2 the upper bound is 0.5,
            // so the timer is always 0.5.
            attackTimer = UnityEngine.Random.Range(.5f, .9f - level * .2f);   // Smaller timer = faster attack
        }
    }

    /// <summary>
    /// Maps generic animation types to the Arrow set; any other type is returned unchanged.
    /// </summary>
    protected override UnitAnimType GetUnitAnimType(UnitAnimType unitAnimType) {
        switch (unitAnimType) {
            case UnitAnimType.Idle:       return UnitAnimType.Arrow_Idle;
            case UnitAnimType.Walk:       return UnitAnimType.Arrow_Walk;
            case UnitAnimType.Victory:    return UnitAnimType.Arrow_Victory;
            case UnitAnimType.Attack:     return UnitAnimType.Arrow_Attack;
        }
        return unitAnimType;
    }

    protected override void UpdateState() {
        // Runs before the switch so the cooldown keeps falling in every state, including
        // Attacking_Skill.
        TryHandleSpecialSkills_Timers();
        switch (state) {
            default:
                base.UpdateState();
                break;
            // Looks for a target only if none is held. If there is still none, UpdateBehaviourType
            // decides what to do instead; otherwise the unit enters Attacking with a fresh runaway
            // timer.
            case State.Attacking_Find_Target:
                if (HasNoTarget()) {
                    SetTarget(FindTarget(null));
                }
                if (HasNoTarget()) {
                    UpdateBehaviourType();
                } else {
                    state = State.Attacking;
                    runawayTimer = 0f;
                }
                break;
            case State.Attacking:
                if (IsTargetDeadOrTooFar(target)) {
                    // Can't see target
                    SetTarget(null);
                } else {
                    // Can see target
                    if (TryHandleSpecialSkills()) {
                        // Special skills handled
                    } else {
                        TryGetBetterTargetTimer(ref target);

                        Vector3 targetDir = target.GetPosition() - transform.position;
                        Vector3 moveDir = targetDir.normalized;
                        bool isStopped = false;

                        // Beyond 150 units past the target's size the unit simply walks toward it.
                        // Inside that band it checks line of sight before deciding whether to back
                        // off, hold or relocate.
                        if (targetDir.magnitude > target.GetSize() + 150f) {
                            visualUnit_Stopped.SetActive(false);
                            unitWalker.MoveToTestDistance(target.GetPosition());
                            unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), GetUnitAnimType(UnitAnimType.Walk));
                            
                        } else {
                            // Casts a ray from this unit toward the target over their exact
                            // distance against obstacle layers. A hit on the target's own collider
                            // still counts as a clear view.
                            RaycastHit2D raycastHit2d = Physics2D.Raycast(GetPosition(), moveDir, targetDir.magnitude, GameHandler.layerMaskObstacles);
                            if (raycastHit2d.collider == null || raycastHit2d.collider.transform == target.GetTransform()) {
                                // Can see target

                                // Max Range
                                if (runawayTimer < 3f && targetDir.magnitude < target.GetSize() + 40f) {
                                    visualUnit_Stopped.SetActive(false);
                                    // The destination is 55 units from the target on this unit's
                                    // side, so the unit backs away along the line to it. While
                                    // backing off, isStopped stays false, so no shot is fired.
                                    unitWalker.MoveToTestDistance(target.GetPosition() + -moveDir * 55f);
                                    unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), GetUnitAnimType(UnitAnimType.Walk));
                                    runawayTimer += Time.deltaTime;

                                    // Once the target is within 20 units past its size, the timer
                                    // is maxed, so retreating ends on the next frame rather than
                                    // after 3 seconds.
                                    if (targetDir.magnitude < target.GetSize() + 20f) {
                                        runawayTimer = 3f;
                                    }
                                } else if (IsStopped()) {
                                    unitAnimation.MovementDir(moveDir, GetUnitAnimType(UnitAnimType.Idle));
                                    isStopped = true;
                                } else if (TryStopMoving()) {
                                    unitAnimation.MovementDir(moveDir, GetUnitAnimType(UnitAnimType.Idle));
                                    isStopped = true;
                                } else {
                                    // No stopping spot is available, so the unit picks a new
                                    // position. The break leaves the switch case and skips the
                                    // attack countdown this frame.
                                    RelocateAroundTarget();
                                    break;
                                }
                            } else {
                                // Can't see target, move closer
                                visualUnit_Stopped.SetActive(false);
                                unitWalker.MoveToTestDistance(target.GetPosition());
                                unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), GetUnitAnimType(UnitAnimType.Walk));
                            }
                        }
                    
                        // The countdown runs on every frame that reaches this line, including
                        // while walking. A unit that arrives and stops can therefore fire at once
                        // if its time has already run out.
                        attackTimer -= Time.deltaTime;
                        // A shot needs all three: a stop from the branches above, range within 160
                        // units past the target's size, and an expired timer. For a target of size
                        // 10, a unit 165 units away may fire; at 175 it may not.
                        if (isStopped && targetDir.magnitude < target.GetSize() + 160f && attackTimer <= 0f) {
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
                break;
            case State.Attacking_AttackingFromAfar:
                if (IsTargetDead(target)) {
                    // Target dead
                    CancelAttack();
                    SetTarget(null);    // Find new Target
                } else {
                    // Target Alive
                    
                    float range = 180f;
                    // Keeps aim while a shot is under way. It cancels if the target is more than
                    // 180 units past its size away, a wider limit than the 160 needed to start a
                    // shot in Attacking, or if an obstacle blocks the line.
                    if (Vector3.Distance(target.GetPosition(), transform.position) > target.GetSize() + range) {
                        // Too far now, cancel attack
                        CancelAttack();
                    } else {
                        // Check Obstacles
                        RaycastHit2D raycastHit2d = Physics2D.Raycast(GetPosition(), target.GetPosition() - GetPosition(), Vector3.Distance(target.GetPosition(), GetPosition()), GameHandler.layerMaskObstacles);
                        if (raycastHit2d.collider == null || raycastHit2d.collider.transform == target.GetTransform()) {
                            // Can see target
                            Vector3 targetDir = target.GetPosition() - transform.position;
                            Vector3 moveDir = targetDir.normalized;

                            unitAnimation.UpdateAnimDir(moveDir, GetUnitAnimType(UnitAnimType.Attack));
                        } else {
                            // Can't see target
                            CancelAttack();
                        }
                    }
                }
                break;
            // No per-frame work here. OnAnimComplete returns the unit to Attacking when its
            // Arrow_Attack animation finishes.
            case State.Attacking_Skill:

                break;
        }
    }

    protected override int GetDeadBodyMaterial() {
        return 1;
    }

    /// <summary>
    /// The search radius is the current distance but at least 100. It is tried at that radius and
    /// at 16 and 32 units nearer, with angle offsets of 10 to 30 degrees either way. At 130 units
    /// the radii are 130, 114 and 98; at 60 units they are 100, 84 and 68. While walking there the
    /// state is Attacking_Relocate, and the arrival callback restores Attacking.
    /// </summary>
    private void RelocateAroundTarget() {
        Vector3 relocatePosition;

        float baseAttackRange = Mathf.Max(Vector3.Distance(GetPosition(), target.GetPosition()), 100f);
        if (TryRelocateAroundTarget(target, new float[] { baseAttackRange, baseAttackRange - 16f, baseAttackRange - 32f }, new int[] { 10, 20, 30, -10, -20, -30 }, out relocatePosition)) {
            // Found a position to move to
            unitWalker.MoveToImmediate(relocatePosition, () => {
                state = State.Attacking;
            });
            state = State.Attacking_Relocate;
        } else {
            // When no spot works, the unit stops counting as an attacker of this target and asks
            // FindTarget for another, passing the blocked target.
            target.RemAttacker();
            SetTarget(FindTarget(target));  // target is blocked
        }
    }

    private void TryHandleSpecialSkills_Timers() {
        skillTripleShot_Cooldown -= Time.deltaTime;
    }

    /// <summary>
    /// Runs one step of the level 2 volley per call and returns true when it took the frame. Shot 1
    /// shows the SpecialAttack object and plays the attack at speed 10/5 = 2. Shots 2 and 3 first
    /// try to switch to a unit from GetFriendlyTarget within 150. On shot 3 the reset runs before
    /// the later checks, so the count is 0 and that shot plays at speed 10, like shot 2.
    /// </summary>
    private bool TryHandleSpecialSkills() {
        if (level == 2) {
            // Can only use special attack on level 2
            if (skillTripleShot_Cooldown <= 0f && Multiplayer.InactiveOrHasAuthority()) {
                // Mega shot!
                if (target != null && !target.IsDead()) {
                    if (skillTripleShot_State != 0) {
                        ITargetable friendlyUnit = GetFriendlyTarget(GetPosition(), 150f, skillTripleShot_TargetList, b_IgnoreTargetsBehindWalls);
                        if (friendlyUnit != null && !friendlyUnit.IsDead()) {
                            SetTarget(friendlyUnit);
                        }
                    }
                    // Added after any switch, so the list holds the target actually shot at.
                    skillTripleShot_TargetList.Add(target);

                    skillTripleShot_State++;
                    if (skillTripleShot_State >= 3) {
                        Skill_TripleShot_Reset();
                        Multiplayer_Both.Send_UnitData_ServerOnly(new Network_UnitSimpleAction(this, Network_UnitSimpleAction.Type.SpecialSkill_Arrow_Anim_3, new Multiplayer.Network_ExtraData_ITargetable(target)));
                    }

                    if (skillTripleShot_State == 1) {
                        transform.Find("SpecialAttack").gameObject.SetActive(true);

                        Multiplayer_Both.Send_UnitData_ServerOnly(new Network_UnitSimpleAction(this, Network_UnitSimpleAction.Type.SpecialSkill_Arrow_Anim_1, new Multiplayer.Network_ExtraData_ITargetable(target)));
                    }
                    if (skillTripleShot_State == 2) {
                        Multiplayer_Both.Send_UnitData_ServerOnly(new Network_UnitSimpleAction(this, Network_UnitSimpleAction.Type.SpecialSkill_Arrow_Anim_2, new Multiplayer.Network_ExtraData_ITargetable(target)));
                    }

                    // Entering Attacking_Skill hands control to the animation, since UpdateState
                    // does nothing in that state. After shots 1 and 2 the cooldown is still at or
                    // below zero, so the call after OnAnimComplete restores Attacking fires the
                    // next shot.
                    StopMoving();
                    state = State.Attacking_Skill;

                    Vector3 targetDir = target.GetPosition() - transform.position;
                    Vector3 moveDir = targetDir.normalized;
                    unitAnimation.PlayAnim(GetUnitAnimType(UnitAnimType.Attack), moveDir, skillTripleShot_State == 1 ? (10f/5f) : (10f/1f));
                    
                    return true;     // Mega arrow will be fired
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Ends a volley: a 6 second cooldown, with the shot count and target list cleared. The
    /// SpecialAttack object is hidden 0.1 s later. The null checks skip that step if the unit was
    /// destroyed in the meantime, since destroyed Unity objects compare equal to null.
    /// </summary>
    private void Skill_TripleShot_Reset() {
        skillTripleShot_Cooldown = 6f;
        skillTripleShot_State = 0;
        skillTripleShot_TargetList.Clear();
        FunctionTimer.NewTimer(() => {
            if (this != null && transform != null)
                transform.Find("SpecialAttack").gameObject.SetActive(false);
        }, .1f);
    }
    /// <summary>
    /// Replays shot 1 received over the network. It shows SpecialAttack, then runs the shared shot
    /// setup in Multiplayer_SpecialSkill_Anim_2.
    /// </summary>
    public void Multiplayer_SpecialSkill_Anim_1(ITargetable target) {
        transform.Find("SpecialAttack").gameObject.SetActive(true);
        Multiplayer_SpecialSkill_Anim_2(target);
    }
    /// <summary>
    /// Takes the sent target and replays the local part of a shot without authority checks or
    /// counting. The animation speed follows this machine's skillTripleShot_State.
    /// </summary>
    public void Multiplayer_SpecialSkill_Anim_2(ITargetable target) {
        SetTarget(target);
        StopMoving();
        state = State.Attacking_Skill;
        
        Vector3 targetDir = target.GetPosition() - transform.position;
        Vector3 moveDir = targetDir.normalized;
        unitAnimation.PlayAnim(GetUnitAnimType(UnitAnimType.Attack), moveDir, skillTripleShot_State == 1 ? (10f/5f) : (10f/1f));
    }
    /// <summary>
    /// Replays the final shot. The volley also ends on this machine, starting the 6 second
    /// cooldown, and then the shot plays.
    /// </summary>
    public void Multiplayer_SpecialSkill_Anim_3(ITargetable target) {
        Skill_TripleShot_Reset();
        Multiplayer_SpecialSkill_Anim_2(target);
    }
    /// <summary>
    /// If the target died before release, the attack is cancelled and SetTarget is called with it,
    /// leaving the alive check to Attack. The sound plays on every machine, but Object_Arrow.Spawn
    /// runs, with this unit's level and damageInfo, only in single player or with authority. Either
    /// way the Attacking object is hidden and the unit leaves GameHandler.counterList.
    /// </summary>
    public void FireArrow() {
        if (IsTargetDead(target)) {
            CancelAttack();
            SetTarget(target); // Attack will check for target alive
        } else {
            Sound_Manager.PlaySound(Sound.Arrow_Fire, GetPosition());
            if (Multiplayer.InactiveOrHasAuthority()) {
                // Can do damage, only spawn arrow if Single Player or Authority
                Object_Arrow.Spawn(this, target, level, damageInfo);
            }
        }
        transform.Find("Attacking").gameObject.SetActive(false);

        GameHandler.counterList.Remove(this);
    }

    /// <summary>
    /// The end of an Arrow_Attack animation returns a living unit to Attacking, which is also how
    /// volley shots are chained. Other animation types are ignored, as is a dead unit.
    /// </summary>
    public void OnAnimComplete(UnitAnimType unitAnimtype) {
        switch (unitAnimtype) {
            case UnitAnimType.Arrow_Attack:
                if (IsDead()) {
                    return;
                }
                state = State.Attacking;
                break;
        }
    }

    /// <summary>
    /// Being countered mid-volley ends the volley, starting the 6 second cooldown, before the base
    /// handling runs.
    /// </summary>
    public override void GetCountered() {
        if (state == State.Attacking_Skill) {
            Skill_TripleShot_Reset();
        }
        base.GetCountered();
    }
    /// <summary>
    /// Priority is 50 while a volley shot is in progress and the base value otherwise.
    /// </summary>
    public override int GetCounterPriority() {
        if (state == State.Attacking_Skill) {
            // Attacking_Skill
            return 50;
        } else {
            return base.GetCounterPriority();
        }
    }

    /// <summary>
    /// Damage taken by this unit is the arrow field of the incoming Damage_Info, the same for units
    /// and for objects.
    /// </summary>
    protected override int GetDamageAmount(ITargetable attacker, Damage_Info damageInfo) {
        int damageAmount = damageInfo.arrow;
        return damageAmount;
    }

    protected override int GetDamageAmount(ITargetableObject attackerObject, Damage_Info damageInfo) {
        int damageAmount = damageInfo.arrow;
        return damageAmount;
    }

    private class State : BaseState {
        // Auto
        public const int Skill_TripleShot = 20;
    }

}
