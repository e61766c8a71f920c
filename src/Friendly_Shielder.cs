/*
 * Runs a melee friendly unit that fights like the minion but also knocks away nearby hostile
 * projectiles while pursuing. UpdateState handles only AttackPursue. It approaches buildings at a
 * slot the building supplies and units directly. It calls TryDeflectArrows on every pursuit frame
 * with a live target that does not break out to relocate. TryDeflectArrows walks three projectile
 * lists and counts each deflection against a cap that SetLevel raises. SetLevel also scales speed,
 * animation rate, health and the attack delay.
 */
using System.Collections.Generic;
using UnityEngine;
using myNameSpace;
using Rewired;

public class Friendly_Shielder : Friendly  {

    private class State : BaseState {
        public const int Skill_Charge = 20;
        public const int Skill_Charge_Move = 21;
        public const int Skill_Charge_Stop = 22;
    }

    private int shieldHealth;
    /// <summary>
    /// Deflections made over this unit's life. Only TryDeflectArrows changes it, and nothing in
    /// this class resets it.
    /// </summary>
    private int arrowsDeflected;
    /// <summary>
    /// Cap on arrowsDeflected; this 3 holds until SetLevel recomputes it.
    /// </summary>
    private int arrowsDeflectedMax = 3;

    protected override void Awake() {
        base.Awake();

        shieldHealth = 1;
        healthButtons = new List<Player.GamepadButton>() { Player.GamepadButton.Y, Player.GamepadButton.X, Player.GamepadButton.X };

        health = 4;

        transform.GetComponent<UnitAnimation_FShielder>().enemy = this;

        SetBaseSpeed(28f);
    }

    public override void SetLevel(int level) {
        base.SetLevel(level);
        // Level 0 gives health 4 and a cap of 3. Level 1 gives speed 33.6, frame rate modifier
        // 1.2, health 6 and a cap of 3 + 2 + 1 = 6. Level 2 gives 39.2, 1.4, health 7 and a cap of
        // 8.
        SetBaseSpeed(28f + 5.6f * level);
        SetBaseFrameRateMod(1f + 0.2f * level);

        health = 4 + level;

        if (level >= 1) {
            health++;
        }

        ResetAttackTimer();

        arrowsDeflectedMax = 3 + level * 2;
        if (level >= 1) {
            arrowsDeflectedMax += 1;
        }
    }

    protected override void ResetAttackTimer() {
        if (Multiplayer.IsActive()) {
            // The fixed multiplayer delay gives 1.25 at level 0 and 1.05 at level 1.
            attackTimer = (2f - level * 0.4f - 0.5f) / 2 + 0.5f;
        } else {
            // The random delay starts at 0.4, and its upper bound drops by 0.5 per level, for
            // example to 1.5 at level 1.
            attackTimer = UnityEngine.Random.Range(.4f, 2f - level * 0.5f);
        }
    }

    /// <summary>
    /// All four generic kinds map to shielder-specific clips; any other kind passes through.
    /// </summary>
    protected override UnitAnimType GetUnitAnimType(UnitAnimType unitAnimType) {

        switch (unitAnimType)
        {
            case UnitAnimType.Idle: return UnitAnimType.Shielder_Idle;
            case UnitAnimType.Walk: return UnitAnimType.Shielder_Walk;
            case UnitAnimType.Victory: return UnitAnimType.Shielder_Victory;
            case UnitAnimType.Attack: return UnitAnimType.Shielder_Attack;
        }

        return unitAnimType;
    }

    protected override void UpdateState() {
        
        switch (state)
        {
            // States without a case here run the base behaviour.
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

                    // Buildings are attacked from a slot they hand out, and gates are asked with
                    // an extra true argument.
                    if (target is Building) {
                        
                        Vector3 attackPosition;

                        if (target is Building_Gate) {
                            attackPosition = (target as Building_Gate).GetUnitAttackPosition(this, true);
                        } else {
                            attackPosition = (target as Building).GetUnitAttackPosition(this);
                        }

						// Facing uses the direction to the building's centre, while distance is
						// measured to the attack slot.
						Vector3 dirToCenter = enemyDir;
                        enemyDirection = attackPosition - transform.position;
                        enemyDir = enemyDirection.normalized;

                        // Beyond 7 units it walks to the slot; within 7 it stops with StopMoving,
                        // which cannot refuse.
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

                        // A shielder between 7 and 14 units out walks and counts down at once.
                        // When the timer expires it stops and swings.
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
                        // The walk threshold is size + 15 and the countdown limit is size + 30.
                        // For example, size 10 at distance 35 walks and counts down together.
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
                            // This break leaves the switch, skipping both the countdown and
                            // TryDeflectArrows for this frame.
                            break;
                        }
                        
                        if (enemyDirection.magnitude < target.GetSize() + 30f)
                        {
                            attackTimer -= Time.deltaTime;
                            if (attackTimer <= 0f)
                            {
                                // Checks again whether it can stand still, because the timer can
                                // expire while the shielder is moving.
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
                    
                    // Deflection happens only on pursuit frames where the target is alive and no
                    // relocation broke out of the switch.
                    TryDeflectArrows();
                }
                
                break;
        }
    }

    protected override int GetDeadBodyMaterial() {
        return 3;
    }

	/// <summary>
	/// Skips projectiles from its own side, ones that report they cannot be countered, and ones 20
	/// or more units away. Each remaining projectile is countered and counted.
	/// </summary>
	protected override void TryDeflectArrows() {
        // Checks the three projectile lists in turn. Once the cap is reached, no more are
        // deflected.
        if (arrowsDeflected < arrowsDeflectedMax) {
            foreach (Object_Arrow arrow in Object_Arrow.instanceList) {
                if (this.IsEnemy() == arrow.IsFromEnemy()) {
                    continue;
                }
                if (!arrow.CanBeCountered()) {
                    continue;
                }
                if (Vector3.Distance(arrow.GetPosition(), GetPosition()) < 20f) {
                    arrow.GetCountered();
                    arrowsDeflected++;

                    // Returning here stops all three lists once the cap is hit. With a cap of 6
                    // and 5 already used, the first qualifying arrow ends the call.
                    if (arrowsDeflected >= arrowsDeflectedMax) {
                        return;
                    }
                }
            }

            foreach (Object_TurretProjectile turretArrow in Object_TurretProjectile.instanceList) {
                if (this.IsEnemy() == turretArrow.IsFromEnemy()) {
                    continue;
                }
                if (!turretArrow.CanBeCountered()) {
                    continue;
                }
                if (Vector3.Distance(turretArrow.GetPosition(), GetPosition()) < 20f) {
                    turretArrow.GetCountered();
                    arrowsDeflected++;

                    if (arrowsDeflected >= arrowsDeflectedMax) {
                        return;
                    }
                }
            }

            foreach (Object_MiniTurretProjectile miniTurretArrow in Object_MiniTurretProjectile.instanceList) {
                if (this.IsEnemy() == miniTurretArrow.IsFromEnemy()) {
                    continue;
                }
                if (!miniTurretArrow.CanBeCountered()) {
                    continue;
                }
                if (Vector3.Distance(miniTurretArrow.GetPosition(), GetPosition()) < 20f) {
                    miniTurretArrow.GetCountered();
                    arrowsDeflected++;

                    if (arrowsDeflected >= arrowsDeflectedMax) {
                        // A break is enough here because this is the last list.
                        break;
                    }
                }
            }
        }
    }

    private void RelocateAroundTarget() {
        // Candidate spots lie on rings 10, 14 and 18 units out, at offsets of 45, -45, 90, -90,
        // 135, -135 and 180.
        float[] distances = new float[] { 10, 14, 18 };
        int[] swithStyleAngles = new int[] { 45, -45, 90, -90, 135, -135, 180 };

        Vector3 findPos;
        if (TryRelocateAroundTarget(target, distances, swithStyleAngles, out findPos)) {
            // Found a position
            unitWalker.MoveToImmediate(findPos, () => state = State.AttackPursue);
            // Until the move callback restores AttackPursue, PauseMomentum sends UpdateState to
            // the base class.
            state = State.PauseMomentum;

        } else {
            // Failed to relocate, try a new target
            target.RemAttacker();
            // The target drops this unit as an attacker before FindTarget gets it.
            SetTarget(FindTarget(target));
        }
    }

    public void OnAnimComplete(UnitAnimType unitAnimtype) {
        switch (unitAnimtype)
        {
            // Only the end of the shielder attack clip returns it to pursuit.
            case UnitAnimType.Shielder_Attack:
                state = State.AttackPursue;
                break;
        }
    }

    protected override int GetDamageAmount(ITargetable attacker, Damage_Info damageInfo) {
        int damageAmount = damageInfo.shielder;

        // A minion attacker of either side adds one to the shielder entry, so 2 becomes 3.
        if (attacker is Friendly_Minion || attacker is Enemy_Minion) {
            damageAmount += 1;
        }

        return damageAmount;
    }

    /// <summary>
    /// Projectile attackers get no bonus; the shielder entry is used as is.
    /// </summary>
    protected override int GetDamageAmount(ITargetableObject attackerObject, Damage_Info damageInfo) {
        int damageAmount = damageInfo.shielder;

        return damageAmount;
    }
}
