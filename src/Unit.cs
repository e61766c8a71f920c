/*
 * Runs one soldier unit of either side as a per-frame state machine, and holds the static queries
 * that find units, players, heroes and buildings for targeting, countering and player attacks.
 * Awake puts each instance into static lists, which Init_Static must have created first, and
 * DestroySelf takes it out again; the target searches and area queries read those lists. Each
 * frame Update ticks timers and calls UpdateState, which switches on the state field, while
 * damage, stun, counter and SetTarget calls change that field from outside. Changes that peers
 * must see are packed into the nested Network_ structs as byte arrays, and the static SetUnit
 * methods apply received ones to the unit with the same unique id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using myNameSpace;
/// <summary>
/// Base soldier unit. Its state holds one of the BaseState constants: 0 Wait, 1 DoNothing, 2
/// ForcedMovement, 3 LookingForTarget, 4 Chasing, 5 RelocatingAroundTarget, 6 Attacking, 7 Stunned,
/// 8 Dead. UpdateState switches on these names; Enemy and Friendly add names of their own on the
/// same numbers.
/// </summary>
public class Unit : MonoBehaviour, ICounterable, ITargetable {
    /// <summary>
    /// Current BaseState value. UpdateState writes it, and so do the calls that force a state, such
    /// as Damage, StunStart, ForceMoveTo, Wait and SetTargetForced. IsDead, IsStunned and
    /// CanSetTarget read it.
    /// </summary>
    protected int state;
    /// <summary>
    /// Seconds left in the current stun. StunStart sets it from GetMaxStunnedTimer, and UpdateState
    /// counts it down only while the state is Stunned.
    /// </summary>
    private float stunnedTimer;
    /// <summary>
    /// Current target. A target that came from FindTarget or TryGetBetterTarget holds one claim in
    /// that target's attacker count. That claim is released with RemAttacker when this unit
    /// switches away from it or reaches the Dead state.
    /// </summary>
    protected ITargetable target;
    protected Sprite_Tiles spriteTiles;
    /// <summary>
    /// Delay set by ResetAttackTimer on every Attack. SetAttackTimerZero clears it when a peer
    /// reports an attack.
    /// </summary>
    protected float attackTimer;
    /// <summary>
    /// Every live unit, added in Awake and removed in DestroySelf. GetUnitWithUniqueId,
    /// GetClosestTargetUnit and GetFullUnitList read it. It stays null until Init_Static runs.
    /// </summary>
    protected static List<Unit> instanceList;
    /// <summary>
    /// Awake puts each unit into exactly one of enemyList and friendlyList, chosen by IsEnemy.
    /// Searches on one side read only that side's list, and DestroySelf removes the unit from both.
    /// </summary>
    public static List<Unit> enemyList;
    public static List<Unit> friendlyList;
    /// <summary>
    /// When true, UpdateBehaviour_Manual logs the active skeleton animation on every frame the unit
    /// walks.
    /// </summary>
    public bool tester = false;
    /// <summary>
    /// Optional callback. Start runs it once, after the sprite tiles and skeleton are set up.
    /// </summary>
    public MyUtils.DelVoid onStart;
    /// <summary>
    /// Identity shared with peers, and every network message finds the unit by it. Awake takes a
    /// fresh one from GameHandler, and SetUnitSpawn overwrites it with the sender's id for units
    /// spawned from a message.
    /// </summary>
    private ushort uniqueId;
    /// <summary>
    /// Awake reads this to choose the side list and the headquarters. It must already hold its
    /// final value when Awake runs, for example set on the prefab, because Unity runs Awake during
    /// instantiation.
    /// </summary>
    public Unit.Type type;
    public BehaviourType behaviourType;
    /// <summary>
    /// Set by DestroySelf. IsDead is true when this flag is set or the state is Dead, so a unit
    /// removed without the Dead state still reads as dead.
    /// </summary>
    public bool dead;
    protected float waitTimer;
    /// <summary>
    /// When true, FindTarget returns null without searching. SetBehaviourType sets it for
    /// NetworkDumb, and SetStopFindTarget sets or clears it.
    /// </summary>
    protected bool stop_FindTarget;
    protected bool b_CanBeTargeted;
    /// <summary>
    /// When true, the target searches drop any candidate whose straight line from the searcher hits
    /// another collider first. Awake turns it on whenever GameState_CastleSiege.active is set.
    /// </summary>
    protected bool b_IgnoreTargetsBehindWalls;
    /// <summary>
    /// Decides whether the Dead state leaves a body mesh behind. Player combos and attacks switch
    /// it just before they deal damage.
    /// </summary>
    protected bool b_SpawnStaticDeadBody;
    /// <summary>
    /// Start uses it to build the sprite tiles, and ResetAttackTimer uses it for the attack delay.
    /// For the tiles to use it, SetLevel must be called before Start runs.
    /// </summary>
    protected int level;
    protected float boostTimer;
    /// <summary>
    /// Hit points for the two Damage overloads that take a Damage_Info. The button-based Damage
    /// overloads ignore this field and count healthButtons instead.
    /// </summary>
    protected int health;
    /// <summary>
    /// Buttons the player must press in order. Entry 0 is the one expected next, and each correct
    /// press removes it. This class never fills the list, so the button-based Damage methods need
    /// it to hold at least one entry while the unit is alive.
    /// </summary>
    protected List<Player.GamepadButton> healthButtons;
    /// <summary>
    /// Parent object that Awake creates for the button icons. Visibility and layer changes act on
    /// it as a whole.
    /// </summary>
    protected Transform healthButtonsTrans;
    protected UnitSkeleton unitSkeleton;
    protected UnitAnimation_Base unitAnimation;
    protected UnitWalker unitWalker;
    /// <summary>
    /// Its active flag doubles as the unit's stopped flag. StopMoving turns it on; every move
    /// command and CanStopHere turn it off; IsStopped reads it. Awake copes with the child being
    /// absent, but every later movement method uses it without a null check.
    /// </summary>
    protected GameObject visualUnit_Stopped;
    protected Squad squad;
    /// <summary>
    /// Chosen by side in Awake. It supplies the defender, roam and wilderness positions that the
    /// behaviour methods walk to.
    /// </summary>
    protected IHeadquarters headquarters;
    protected ExtraCapturePoint extraCapturePoint;
    protected IFollowable followable;
    /// <summary>
    /// Update copies the followable's position here every frame while the followable is alive.
    /// After the followable dies, the unit keeps heading for its last known position.
    /// </summary>
    private Vector3 lastFollowablePosition;
    /// <summary>
    /// The default zero vector means no position has been chosen yet. The TestDefault methods pick
    /// one when they see zero, and SetRoamPositionList can reset it to zero.
    /// </summary>
    protected Vector3 roamPosition;
    /// <summary>
    /// Uses the same zero-means-unset rule as roamPosition. TestDefaultWildernessPosition asks the
    /// headquarters for a value the first time it finds zero.
    /// </summary>
    protected Vector3 wildernessPosition;
    /// <summary>
    /// Seconds to stay at the current roam spot once there. It is drawn from 5 to 10 whenever a new
    /// spot is picked.
    /// </summary>
    protected float roamTimer;
    /// <summary>
    /// When set, roam spots are drawn from this list at random instead of asked from the
    /// headquarters. The list must not be empty, because index 0 of an empty list throws.
    /// </summary>
    protected List<Vector3> roamPositionList;
    /// <summary>
    /// Every boost scales from this speed, and every boost end restores it.
    /// </summary>
    protected float baseSpeed;
    protected float baseFrameRateMod;
    /// <summary>
    /// Seconds left on the SetSpeedBoost speed change. Update puts baseSpeed back on the frame it
    /// runs out.
    /// </summary>
    protected float initialSpeedBoostTimer;
    public Damage_Info damageInfo;
    /// <summary>
    /// Counts down to the next footstep check. Update adds 1.5 to it each time it expires.
    /// </summary>
    private float footstepSoundTimer;
    /// <summary>
    /// Time.time value before which TryGetBetterTargetTimer skips its search.
    /// </summary>
    private float getBetterTargetTimer;
    /// <summary>
    /// Number of units holding a claim on this unit as their target. CanAddAttacker refuses at 5,
    /// which hides the unit from the unit and hero searches.
    /// </summary>
    protected int attackerCount;
    /// <summary>
    /// Must run before any unit's Awake, because Awake adds to these lists. Calling it again
    /// empties the registries but destroys none of the units in them.
    /// </summary>
    public static void Init_Static() {
        Unit.instanceList = new List<Unit>();
        Unit.enemyList = new List<Unit>();
        Unit.friendlyList = new List<Unit>();
    }
    protected virtual void Awake() {
        // The unit registers first, so it can be found by id and by side from the moment it
        // exists. IsEnemy reads type here, so type must already be set.
        Unit.instanceList.Add(this);
        SetUniqueId(GameHandler.GetNextUniqueId_Unit());
        if (IsEnemy()) {
            Unit.enemyList.Add(this);
        } else {
            Unit.friendlyList.Add(this);
        }
        // Default damage info that Attack_Hit passes to whatever this unit hits.
        damageInfo = new Damage_Info(1, 1, 1, 1, 1, 1);
        baseFrameRateMod = 1f;
        b_IgnoreTargetsBehindWalls = false;
        // In a castle siege every unit starts with wall-blocked searching.
        // SetIgnoreTargetsBehindWalls can change that later.
        if (GameState_CastleSiege.active) {
            b_IgnoreTargetsBehindWalls = true;
        }
        b_CanBeTargeted = true;
        b_SpawnStaticDeadBody = true;
        stop_FindTarget = false;
        dead = false;
        // The Body child with a UnitSkeleton and the Stunned child are required here. Attacking
        // and VisualUnit_Stopped are looked up with a null guard in Awake.
        unitSkeleton = transform.Find("Body").GetComponent<UnitSkeleton>();
        unitAnimation = transform.GetComponent<UnitAnimation_Base>();
        unitWalker = transform.GetComponent<UnitWalker>();
        // Hooks the walker's path changes so a new destination can be sent to peers.
        unitWalker.OnSetNewFinalPathPosition = OnSetNewFinalPathPosition;
        if (transform.Find("VisualUnit_Stopped") != null) {
            visualUnit_Stopped = transform.Find("VisualUnit_Stopped").gameObject;
        }
        if (visualUnit_Stopped != null) {
            visualUnit_Stopped.SetActive(false);
        }
        // A fresh empty child holds the button icons. It sits at the unit's origin with unit
        // scale, so the icons are placed in the unit's local space.
        GameObject healthButtonsGO = new GameObject();
        healthButtonsGO.name = "HealthButtons";
        healthButtonsTrans = healthButtonsGO.transform;
        healthButtonsTrans.parent = transform;
        healthButtonsTrans.localPosition = Vector3.zero;
        healthButtonsTrans.localScale = Vector3.one;
        behaviourType = BehaviourType.Lane;
        headquarters = Headquarters.GetHeadquarters(IsEnemy());
        // Random first delay between 0 and 3 seconds, which staggers the first footstep check of
        // units spawned together.
        footstepSoundTimer = UnityEngine.Random.Range(0f, 3f);
        // Runs at Awake, so the first delay uses whatever level holds at that moment. Every later
        // Attack resets it again.
        ResetAttackTimer();
        // Every unit starts by searching for a target. If none is found, it follows its behaviour
        // type.
        state = BaseState.LookingForTarget;
        if (transform.Find("Attacking") != null) {
            transform.Find("Attacking").gameObject.SetActive(false);
        }
        transform.Find("Stunned").gameObject.SetActive(false);
        // Event_Callback is empty here, so only subclasses that override it react to "Unit"
        // events.
        Event_Speaker.Add_Listener(Event_Callback, "Unit");
    }
    private void OnSetNewFinalPathPosition(Vector3 lastFinalPathPosition, Vector3 newFinalPathPosition) {
        // Only a walk without a target is sent, and the server-only send keeps clients quiet.
        // Units that have a target report through the target and attack messages instead.
        if (unitWalker.IsWalking() && HasNoTarget()) {
            Multiplayer_Both.Send_UnitData_ServerOnly(new Unit.Network_UnitMoveTo(this, newFinalPathPosition));
        }
    }
    public void SetUniqueId(ushort uniqueId) {
        this.uniqueId = uniqueId;
    }
    public ushort GetUniqueId() {
        return this.uniqueId;
    }
    public static Unit GetUnitWithUniqueId(ushort uniqueId) {
        // Linear scan over all live units. It returns the first unit with that id, or null when
        // the id is unknown or the unit has already been removed by DestroySelf.
        for (int i = 0; i < instanceList.Count; i++) {
            if (instanceList[i].uniqueId == uniqueId) {
                return instanceList[i];
            }
        }
        return null;
    }
    protected virtual void Event_Callback(Event_Trigger trigger, object obj) {
    }
    public virtual void ShowHighlightHealthButtons() {}
    public virtual void HideHighlightHealthButtons() {}
    public void SetHealthButtonsVisible(bool visible) {
        if (healthButtonsTrans != null) {
            healthButtonsTrans.gameObject.SetActive(visible);
        }
    }
    public void SetIgnoreTargetsBehindWalls(bool b) {
        b_IgnoreTargetsBehindWalls = b;
    }
    public void SetHealth(int health) {
        this.health = health;
    }
    public void DestroySquadIcon() {
        transform.Find("SquadIcon").gameObject.SetActive(false);
    }
    public void SetSquadIconColor(Color color) {
        // Alpha is forced to 0.5 whatever the caller passes. The icon is switched back on, which
        // undoes an earlier DestroySquadIcon.
        color.a = 0.5f;
        transform.Find("SquadIcon").gameObject.SetActive(true);
        transform.Find("SquadIcon").GetComponent<SpriteRenderer>().color = color;
    }
    public void SetBehaviourType(BehaviourType behaviourType) {
        this.behaviourType = behaviourType;
        // A NetworkDumb unit stops searching for targets. Switching to another type later leaves
        // stop_FindTarget set; only SetStopFindTarget clears it.
        if (behaviourType == BehaviourType.NetworkDumb) {
            stop_FindTarget = true;
        }
    }
    public virtual void SetLevel(int level) {
        this.level = level;
    }
    public void SetFollowable(IFollowable followable) {
        this.followable = followable;
    }
    public void SetSquad(Squad squad) {
        this.squad = squad;
    }
    public void SetSpeedBoost(float duration, float modifier) {
        // Scales from baseSpeed rather than the current speed, so a second boost replaces the
        // first instead of stacking. Example: baseSpeed 10, modifier 2, duration 3 gives speed 20
        // until Update counts the 3 seconds down and restores 10.
        this.initialSpeedBoostTimer = duration;
        this.unitWalker.SetSpeed(this.baseSpeed * modifier);
    }
    public void SetBaseSpeed(float baseSpeed) {
        this.baseSpeed = baseSpeed;
        // Takes effect at once, which also overrides the speed of any boost still running. Its
        // timer will later restore this new value.
        this.unitWalker.SetSpeed(baseSpeed);
    }
    public void SetBaseFrameRateMod(float baseFrameRateMod) {
        this.baseFrameRateMod = baseFrameRateMod;
        // Sets the skeleton's animation rate right away. SetupBoost_Begin and SetupBoost_End scale
        // from this value.
        this.unitSkeleton.SetFrameRateMod(baseFrameRateMod);
    }
    public void SetExtraCapturePoint(ExtraCapturePoint extraCapturePoint) {
        this.extraCapturePoint = extraCapturePoint;
    }
    protected void ArrivedAtForceMoveTo(string str) {
        // Runs when a ForceMoveTo walk arrives. Any label other than these two leaves the unit in
        // ForcedMovement. RelocateAroundHere keeps sending itself through ForceMoveTo until it
        // reaches a spot where it can stop.
        switch (str) {
            case "MovingAwayFromBuilding":
                state = BaseState.LookingForTarget;
                break;
            case "RelocateAroundHere":
                if (TryStopMoving()) {
                    state = BaseState.LookingForTarget;
                } else {
                    RelocateAroundHere();
                }
                break;
        }
    }
    public void ForceMoveTo(Vector3 pos, string str) {
        // The arrival callback captures the label, and the label decides what happens on arrival.
        // While the state is ForcedMovement, UpdateState only animates and deflects, so nothing
        // else redirects the unit.
        unitWalker.MoveToImmediate(pos, delegate () {
            ArrivedAtForceMoveTo(str);
        }, null);
        state = BaseState.ForcedMovement;
    }
    public void Wait(float waitTime) {
        // Stops the unit and holds it in Wait. UpdateState counts waitTimer down and returns to
        // LookingForTarget when it reaches zero.
        this.waitTimer = waitTime;
        state = BaseState.Wait;
        StopMoving();
    }
    protected void Start() {
        // Start runs after Awake and after setup done right after instantiation. So level and
        // baseFrameRateMod set by the spawner are already in place when the tiles and skeleton are
        // built.
        spriteTiles = new Sprite_Tiles(level);
        unitSkeleton.Init(spriteTiles, baseFrameRateMod);
        unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), GetUnitAnimType(UnitAnimType.Idle));
        if (onStart != null) {
            onStart();
        }
    }
    public void StopOnArrival() {
        // Passed as the arrival callback by the behaviour walks, so the idle pose starts as soon
        // as the walker arrives.
        unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), GetUnitAnimType(UnitAnimType.Idle));
    }
    public void Attack_Imminent() {
        // Shows that a hit is about to land by scaling the Attacking marker to 5 times its size
        // and making it opaque white. The Attacking child must exist.
        transform.Find("Attacking").localScale = new Vector3(5f, 5f, 1f);
        transform.Find("Attacking").GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 1f);
    }
    public void BoostMinion(float boostTimer) {
        // Default boost: 1.5 times speed and animation rate, plus one extra health.
        BoostMinion(boostTimer, 1.5f, true);
    }
    public void BoostMinion(float boostTimer, float boostEffect, bool boostHealth) {
        // The timer is overwritten, not extended, so a second boost restarts the remaining time.
        // Health rises only when boostHealth is true.
        this.boostTimer = boostTimer;
        if (boostHealth) {
            health++;
        }
        SetupBoost_Begin(boostEffect);
    }
    protected virtual void SetupBoost_Begin(float boostEffect) {
        // Example: baseSpeed 10 and baseFrameRateMod 1 with effect 1.5 give speed 15 and rate 1.5
        // until boostTimer ends.
        this.unitWalker.SetSpeed(baseSpeed * boostEffect);
        this.unitSkeleton.SetFrameRateMod(baseFrameRateMod * boostEffect);
    }
    protected virtual void SetupBoost_End() {
        this.unitWalker.SetSpeed(baseSpeed);
        this.unitSkeleton.SetFrameRateMod(baseFrameRateMod);
    }
    protected void UpdateBoostTimer() {
        // SetupBoost_End runs once, on the frame the timer crosses zero. The SetSpeedBoost timer
        // also restores baseSpeed when it ends, so whichever timer finishes first sets the speed
        // back to baseSpeed.
        if (boostTimer > 0) {
            boostTimer -= Time.deltaTime;
            if (boostTimer <= 0) {
                SetupBoost_End();
            }
        }
    }
    public bool CanBeCountered() {
        return true;
    }
    public virtual Vector3 GetPosition() {
        return transform.position;
    }
    public void TeleportTo(Vector3 pos) {
        transform.position = pos;
    }
    public virtual float GetMaxCounterDistance() {
        // A unit can be countered only while the player is closer than 45 units. The counter
        // searches compare against this value.
        return 45f;
    }
    public virtual int GetCounterPriority() {
        // The counter searches prefer higher values. A stunned unit drops to 1, so any unstunned
        // attacker within counter distance wins over it.
        if (IsStunned()) {
            return 1;
        }
        return 10;
    }
    public bool CanBeTargeted() {
        return b_CanBeTargeted;
    }
    public void SetCanBeTargeted(bool b) {
        b_CanBeTargeted = b;
    }
    public void SetSpawnStaticDeadBody(bool b) {
        b_SpawnStaticDeadBody = b;
    }
    public void Suicide() {
        // Only marks the unit as dead. The death message, DestroySelf and the body happen on the
        // next UpdateState.
        if (IsDead()) {
            return;
        }
        this.health = 0;
        state = BaseState.Dead;
    }
    public void SuicideVisual() {
        if (IsDead()) {
            return;
        }
        this.health = 0;
        state = BaseState.Dead;
        // Same as Suicide plus the death sound. SetUnitDeath calls it for deaths reported by a
        // peer.
        Sound_Manager.PlaySound(Sound.Minion_Dead, GetPosition());
    }
    protected virtual int GetDamageAmount(ITargetable attacker, Damage_Info damageInfo) {
        return 1;
    }
    protected virtual int GetDamageAmount(ITargetableObject attackerObject, Damage_Info damageInfo) {
        return 1;
    }
    public void Damage(ITargetable attacker, Damage_Info damageInfo) {
        // GetDamageAmount is 1 here and may be overridden. Health drops only where
        // Multiplayer.CanDamageUnits allows it, but the death check runs either way. Example:
        // health 2 and a hit of 1 leave 1 and flash red; a second hit reaches 0 and sets Dead.
        int amount = GetDamageAmount(attacker, damageInfo);
        if (Multiplayer.CanDamageUnits()) {
            this.health -= amount;
        }
        Blood_Handler.SpawnBlood(GetPosition(), GetPosition() - attacker.GetPosition());
        if (this.health <= 0) {
            Sound_Manager.PlaySound(Sound.Minion_Dead, GetPosition());
            state = BaseState.Dead;
            // A Hero attacker triggers both events, UnitDied_ByHero first and then the general
            // UnitDied_By.
            if (attacker is Hero) {
                Event_Speaker.Broadcast(Event_Trigger.UnitDied_ByHero, new object[] {
                    this,
                    attacker
                });
            }
            Event_Speaker.Broadcast(Event_Trigger.UnitDied_By, new object[] {
                this,
                attacker
            });
        } else {
            BodyFlashRed();
        }
    }
    public void Damage(ITargetableObject attackerObject, Damage_Info damageInfo) {
        // Uses the same health rule as the ITargetable overload. No death event is broadcast for
        // an object attacker.
        int amount = GetDamageAmount(attackerObject, damageInfo);
        if (Multiplayer.CanDamageUnits()) {
            this.health -= amount;
        }
        Blood_Handler.SpawnBlood(GetPosition(), GetPosition() - attackerObject.GetPosition());
        if (this.health <= 0) {
            Sound_Manager.PlaySound(Sound.Minion_Dead, GetPosition());
            state = BaseState.Dead;
        } else {
            BodyFlashRed();
        }
    }
    public bool Damage(Player.GamepadButton gamepadButton, ITargetable attacker) {
        // Returns true for a matching press, and false for a wrong press or a dead unit. A match
        // on the first remaining button, or All, removes one entry. The hit is then sent with the
        // attacker, so peers replay it through Damage_Multiplayer. Example: with buttons [X, Y], Y
        // fails; X leaves [Y]; Y kills.
        if (IsDead()) {
            return false;
        }
        if (healthButtons[0] == gamepadButton || gamepadButton == Player.GamepadButton.All) {
            healthButtons.RemoveAt(0);
            Multiplayer_Both.Send_UnitData(new Unit.Network_UnitSimpleAction(
                this,
                Unit.Network_UnitSimpleAction.Type.PlayerDamage,
                new Multiplayer.Network_ExtraData_ITargetable(attacker)
            ));
            if (healthButtons.Count <= 0) {
                // A kill by buttons ignores the health field. Emptying the list is enough to set
                // Dead and broadcast UnitDied_ByPlayer.
                Sound_Manager.PlaySound(Sound.Sword_Kill, GetPosition());
                state = BaseState.Dead;
                Event_Speaker.Broadcast(Event_Trigger.UnitDied_ByPlayer, new object[] {
                    this,
                    attacker
                });
            } else {
                Sound_Manager.PlaySound(Sound.Sword_Hit, GetPosition());
                // The knockback and blood direction are measured from the local player, not from
                // the attacker argument.
                Knockback(Player.instance.GetPosition(), 3f);
            }
            UpdateVisualHealthButtons();
            BodyFlashRed();
            Blood_Handler.SpawnBlood(GetPosition(), GetPosition() - Player.instance.GetPosition());
            return true;
        } else {
            FlashWrongHealthButton();
            Sound_Manager.PlaySound(Sound.Sword_Wrong, GetPosition());
            return false;
        }
    }
    public bool Damage_Multiplayer(Player.GamepadButton gamepadButton, ITargetable attacker) {
        // Identical to the button-based Damage except for the network send. A hit received from a
        // peer is therefore not sent back out.
        if (IsDead()) {
            return false;
        }
        if (healthButtons[0] == gamepadButton || gamepadButton == Player.GamepadButton.All) {
            healthButtons.RemoveAt(0);
            if (healthButtons.Count <= 0) {
                Sound_Manager.PlaySound(Sound.Sword_Kill, GetPosition());
                state = BaseState.Dead;
                Event_Speaker.Broadcast(Event_Trigger.UnitDied_ByPlayer, new object[] {
                    this,
                    attacker
                });
            } else {
                Sound_Manager.PlaySound(Sound.Sword_Hit, GetPosition());
                Knockback(Player.instance.GetPosition(), 3f);
            }
            UpdateVisualHealthButtons();
            BodyFlashRed();
            Blood_Handler.SpawnBlood(GetPosition(), GetPosition() - Player.instance.GetPosition());
            return true;
        } else {
            FlashWrongHealthButton();
            Sound_Manager.PlaySound(Sound.Sword_Wrong, GetPosition());
            return false;
        }
    }
    protected virtual void UpdateVisualHealthButtons() {}
    protected virtual void FlashWrongHealthButton() {}
    public virtual void DamagePlayerCombo(Player.Combo combo) {
        // The base version only logs. Combo damage itself comes from overrides.
        Debug.Log("Base.DamagePlayerCombo();");
    }
    public virtual List<Player.GamepadButton> GetHealthButtonList() {
        return healthButtons;
    }
    public virtual void RandomizeHealthButtons() {
        // Keeps the list length and redraws each entry from X and Y. The int form of Random.Range
        // excludes its upper bound, so the index is 0 or 1.
        Player.GamepadButton[] myButtons = new Player.GamepadButton[] { Player.GamepadButton.X, Player.GamepadButton.Y };
        for (int i = 0; i < healthButtons.Count; i++) {
            healthButtons[i] = myButtons[UnityEngine.Random.Range(0, myButtons.Length)];
        }
    }
    protected void TryGetBetterTargetTimer(ref ITargetable target) {
        // Clients in a multiplayer game never retarget themselves. Otherwise the search runs at
        // most once every 0.2 seconds: once Time.time passes the stored time, it searches and
        // stores now plus 0.2.
        if (Multiplayer.IsActive() && !Multiplayer.HasAuthority()) {
            return;
        }
        if (Time.time - getBetterTargetTimer > 0f) {
            TryGetBetterTarget(ref target);
            getBetterTargetTimer = Time.time + 0.2f;
        }
    }
    protected void TryGetBetterTarget(ref ITargetable target) {
        // The current target must not be null. The search looks on the current target's own side
        // within 100 units and skips the current target. A MiniTurret building closer than the
        // unit found replaces it, and any building is used when no unit is found.
        ITargetable newTarget;
        if (target.IsEnemy()) {
            newTarget = GetEnemyTarget(GetPosition(), 100f, target, b_IgnoreTargetsBehindWalls);
            ITargetable newBuildingTarget = Building.GetTarget(GetPosition(), 100f, !IsEnemy(), target);
            if (newTarget == null || (newBuildingTarget is Building_MiniTurret && Vector3.Distance(GetPosition(), newBuildingTarget.GetPosition()) < Vector3.Distance(GetPosition(), newTarget.GetPosition()))) {
                newTarget = newBuildingTarget;
            }
        } else {
            newTarget = GetFriendlyTarget(GetPosition(), 100f, target, b_IgnoreTargetsBehindWalls);
            ITargetable newBuildingTarget = Building.GetTarget(GetPosition(), 100f, !IsEnemy(), target);
            if (newTarget == null || (newBuildingTarget is Building_MiniTurret && Vector3.Distance(GetPosition(), newBuildingTarget.GetPosition()) < Vector3.Distance(GetPosition(), newTarget.GetPosition()))) {
                newTarget = newBuildingTarget;
            }
        }
        // Switches only when the new target is closer, and by less than 10 units. Example: old at
        // 30, new at 25 switches. A new one at 15 is 15 closer and is not taken, and one at 35 is
        // not taken either.
        if (newTarget != null) {
            float newDistance = Vector3.Distance(GetPosition(), newTarget.GetPosition());
            float oldDistance = Vector3.Distance(GetPosition(), target.GetPosition());
            if (newDistance < oldDistance && oldDistance - newDistance < 10f) {
                // The old target's attacker count is released, and the new one is claimed as
                // FindTarget claims it.
                target.RemAttacker();
                newTarget.AddAttacker();
                SetTarget(newTarget);
            }
        }
    }
    protected void RelocateAroundHere() {
        // Fresh arrays are passed on each call because TryRelocateAroundPosition shuffles them in
        // place. If none of the 42 candidate spots lets the unit stop, it stops where it stands.
        if (TryRelocateAroundPosition(GetPosition(), new float[] { 10f, 14f, 18f, 22f, 26f, 28f }, new int[] { 45, -45, 90, -90, 135, -135, 180 }, out var newPos, true)) {
            ForceMoveTo(newPos, "RelocateAroundHere");
            return;
        }
        StopMoving();
    }
    protected bool TryRelocateAroundPosition(Vector3 pos, float[] possibleDistances, int[] possibleAngles, out Vector3 retPosition, bool testRandom) {
        // Each candidate is the up vector (0,1) rotated by an angle, scaled by a distance and
        // added to pos; distance 10 with angle 0 gives pos plus (0,10). With testRandom, both
        // arrays get 20 random swaps in place, which changes the caller's arrays. The first spot
        // that CanStopPosition accepts is returned; otherwise the method returns Vector3.zero and
        // false.
        Vector3 fromDir = new Vector3(0f, 1f);
        if (testRandom) {
            for (int i = 0; i < 20; i++) {
                int indexA = UnityEngine.Random.Range(0, possibleDistances.Length);
                int indexB = UnityEngine.Random.Range(0, possibleDistances.Length);
                float temp = possibleDistances[indexA];
                possibleDistances[indexA] = possibleDistances[indexB];
                possibleDistances[indexB] = temp;
            }
            for (int i = 0; i < 20; i++) {
                int indexA = UnityEngine.Random.Range(0, possibleAngles.Length);
                int indexB = UnityEngine.Random.Range(0, possibleAngles.Length);
                int temp = possibleAngles[indexA];
                possibleAngles[indexA] = possibleAngles[indexB];
                possibleAngles[indexB] = temp;
            }
        }
        // Every angle is tried at one distance before moving on to the next distance, so after the
        // shuffle the search still finishes one ring before starting another.
        for (int distanceIndex = 0; distanceIndex < possibleDistances.Length; distanceIndex++) {
            float possibleDistance = possibleDistances[distanceIndex];
            for (int angleIndex = 0; angleIndex < possibleAngles.Length; angleIndex++) {
                Vector3 newPosition = pos + MyUtils.ApplyRotationToVector(fromDir, possibleAngles[angleIndex]) * possibleDistance;
                if (CanStopPosition(newPosition)) {
                    retPosition = newPosition;
                    return true;
                }
            }
        }
        retPosition = Vector3.zero;
        return false;
    }
    protected virtual bool CanStopPosition(Vector3 pos) {
        return CameraMap.CanStopHereG(pos);
    }
    protected virtual UnitAnimType GetUnitAnimType(UnitAnimType unitAnimType) {
        return unitAnimType;
    }
    protected void Update() {
        // Ends the SetSpeedBoost speed. Other changes made in the meantime are overwritten by
        // baseSpeed here.
        if (initialSpeedBoostTimer > 0f) {
            initialSpeedBoostTimer -= Time.deltaTime;
            if (initialSpeedBoostTimer <= 0f) {
                this.unitWalker.SetSpeed(baseSpeed);
            }
        }
        // The 1.5 seconds are added rather than assigned, so the overshoot carries over. Example:
        // a timer at -0.02 becomes 1.48. A step sound plays only if the unit is walking at that
        // moment.
        footstepSoundTimer -= Time.deltaTime;
        if (footstepSoundTimer <= 0f) {
            if (this.unitWalker.IsWalking()) {
                Sound_Manager.PlaySound(Sound.Footstep_Minion, GetPosition());
            }
            footstepSoundTimer += 1.5f;
        }
        // Tracked before UpdateState, so the follow behaviour below sees this frame's position.
        if (behaviourType == BehaviourType.FollowFollowable && followable != null && !followable.IsDead()) {
            lastFollowablePosition = followable.GetPosition();
        }
        // Boost expiry is handled before the state logic, so a boost ending this frame already
        // shows in this frame's movement.
        UpdateBoostTimer();
        UpdateState();
    }
    protected virtual void UpdateState() {
        // States with no case here, Chasing among them, do nothing in this method.
        switch (state) {
            default:
                break;
            case BaseState.DoNothing:
                TryDeflectArrows();
                break;
            case BaseState.Wait:
                {
                    // The waiting unit faces down in its idle pose, keeps deflecting, and returns
                    // to target search when the timer ends.
                    unitAnimation.MovementDir(MyUtils.Vector3yDown, GetUnitAnimType(UnitAnimType.Idle));
                    TryDeflectArrows();
                    waitTimer -= Time.deltaTime;
                    if (waitTimer <= 0f) {
                        state = BaseState.LookingForTarget;
                    }
                    break;
                }
            case BaseState.ForcedMovement:
                {
                    unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), GetUnitAnimType(UnitAnimType.Walk));
                    TryDeflectArrows();
                    break;
                }
            case BaseState.Stunned:
                {
                    // Nothing else runs while stunned. When the timer runs out, StunOver moves the
                    // unit to Chasing.
                    stunnedTimer -= Time.deltaTime;
                    if (stunnedTimer <= 0f) {
                        StunOver();
                    }
                    break;
                }
            case BaseState.RelocatingAroundTarget:
                {
                    unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), GetUnitAnimType(UnitAnimType.Walk));
                    TryDeflectArrows();
                    break;
                }
            case BaseState.Dead:
                // The death is sent before DestroySelf. GetPosition still works after it because
                // Unity destroys the object only at the end of the frame. Releasing the claim on
                // the target lets other units pick that target again.
                Multiplayer_Both.Send_UnitData_ServerOnly(GetNetwork_UnitDeath());
                if (target != null) {
                    target.RemAttacker();
                }
                DestroySelf();
                if (b_SpawnStaticDeadBody) {
                    // The static body is drawn as a 6 by 6 mesh at the death position.
                    // GetDeadBodyMaterial picks its material.
                    Generic_Mesh_Script.AddGeneric("Mesh_Bodies", GetPosition(), 0f, GetDeadBodyMaterial(), 0f, new Vector3(6f, 6f, 0f), false);
                }
                break;
            case BaseState.LookingForTarget:
                {
                    // FindTarget puts a claim on whatever it returns. With no target the unit runs
                    // its behaviour type; once it has one, the state moves to Chasing, which
                    // SetTarget has usually set already.
                    if (HasNoTarget()) {
                        SetTarget(FindTarget());
                    }
                    if (HasNoTarget()) {
                        UpdateBehaviourType();
                        TryDeflectArrows();
                    } else {
                        state = BaseState.Chasing;
                    }
                    break;
                }
            case BaseState.Attacking:
                {
                    // A target that is gone, dead or untargetable cancels the attack and clears
                    // the target; with authority, SetTarget then sets LookingForTarget. Otherwise
                    // the unit stands still facing the target, unless the target moved out of
                    // reach, which cancels back to Chasing.
                    if (IsTargetDead(target)) {
                        CancelAttack();
                        SetTarget(null);
                    } else {
                        unitWalker.StopMoving();
                        if (IsTargetTooFarToContinueAttack()) {
                            CancelAttack();
                        } else {
                            Vector3 aimDir = target.GetPosition() - transform.position;
                            Vector3 aimDirNormalized = aimDir.normalized;
                            unitAnimation.UpdateAnimDir(aimDirNormalized, GetUnitAnimType(UnitAnimType.Attack));
                        }
                        TryDeflectArrows();
                        break;
                    }
                    break;
                }
        }
    }
    protected virtual void TryDeflectArrows() { }
    protected bool HasNoTarget() {
        return target == null;
    }
    protected ITargetable FindTarget(ITargetable ignore = null) {
        // Fills in this unit's position, side, wall rule and stop flag, so callers pass at most
        // the target to skip.
        return FindTarget(GetPosition(), IsEnemy(), b_IgnoreTargetsBehindWalls, stop_FindTarget, ignore);
    }
    protected ITargetable FindTarget(Vector3 position, bool isEnemy, bool b_IgnoreTargetsBehindWalls, bool stop_FindTarget, ITargetable ignore) {
        // An enemy unit searches the friendly side and a friendly unit the enemy side, within 130
        // units. Buildings are tried only when no unit, player or hero is found. The result gets
        // one AddAttacker claim here, which the caller owns and must release with RemAttacker.
        if (stop_FindTarget) {
            return null;
        }
        ITargetable bestTarget = null;
        if (bestTarget == null) {
            if (isEnemy) {
                bestTarget = GetFriendlyTarget(position, 130f, ignore, b_IgnoreTargetsBehindWalls);
            } else {
                bestTarget = GetEnemyTarget(position, 130f, ignore, b_IgnoreTargetsBehindWalls);
            }
        }
        if (bestTarget == null) {
            bestTarget = Building.GetTarget(position, 130f, !isEnemy, ignore);
        }
        if (bestTarget != null) {
            bestTarget.AddAttacker();
        }
        return bestTarget;
    }
    protected virtual int GetDeadBodyMaterial() {
        return 0;
    }
    protected bool IsTargetTooFarToContinueAttack() {
        // Buildings never count as too far. Other targets break the attack once the distance
        // exceeds the target's size plus 30. Example: for a size 5 target, 36 units is too far and
        // 35 is not.
        if (target is Building) {
            return false;
        }
        return Vector3.Distance(target.GetPosition(), transform.position) > target.GetSize() + 30f;
    }
    protected void Attack() {
        // Each attack resets the timer and tells peers the target and where the attacker stands.
        // Enemy units show the Attacking marker and join GameHandler.counterList, where the
        // player's counter search finds them. Attack_Hit, CancelAttack and DestroySelf take them
        // out again.
        if (IsDead()) {
            return;
        }
        ResetAttackTimer();
        Multiplayer_Both.Send_UnitData_ServerOnly(new Unit.Network_UnitTargetAttack(this, target, GetPosition()));
        state = BaseState.Attacking;
        if (IsEnemy()) {
            transform.Find("Attacking").gameObject.SetActive(true);
            GameHandler.counterList.Add(this);
        }
    }
    public void Attack_Hit() {
        // Only a null target is skipped, and the swing sound plays even then. For enemies the
        // marker hides and the counter entry is removed once the swing lands.
        if (target != null) {
            target.Damage(this, damageInfo);
        }
        Sound_Manager.PlaySound(Sound.Minion_Sword, GetPosition());
        if (IsEnemy()) {
            transform.Find("Attacking").gameObject.SetActive(false);
            GameHandler.counterList.Remove(this);
        }
    }
    protected float GetMaxStunnedTimer() {
        // Friendly units recover after 4 seconds, all others after 6.
        if (this is Friendly) {
            return 4f;
        }
        return 6f;
    }
    protected void StunStart() {
        // Ignored when dead. Peers are told first; then the unit stops, enters Stunned with a full
        // timer, plays idle, and swaps the Attacking and SpecialAttack markers for the Stunned
        // one. A stun during a stun restarts the timer.
        if (IsDead()) {
            return;
        }
        Multiplayer_Both.Send_UnitData(new Unit.Network_UnitSimpleAction(this, Unit.Network_UnitSimpleAction.Type.StunStart));
        unitWalker.StopMoving();
        state = BaseState.Stunned;
        stunnedTimer = GetMaxStunnedTimer();
        unitAnimation.PlayAnim(GetUnitAnimType(UnitAnimType.Idle));
        transform.Find("Stunned").gameObject.SetActive(true);
        if (transform.Find("Attacking") != null) {
            transform.Find("Attacking").gameObject.SetActive(false);
        }
        if (transform.Find("SpecialAttack") != null) {
            transform.Find("SpecialAttack").gameObject.SetActive(false);
        }
    }
    protected void StunOver() {
        // Acts only on a real stun, so a late StunOver after death or after another state change
        // does nothing. The unit comes out Chasing rather than looking for a new target.
        if (IsDead()) {
            return;
        }
        if (state == BaseState.Stunned) {
            Multiplayer_Both.Send_UnitData_ServerOnly(new Unit.Network_UnitSimpleAction(this, Unit.Network_UnitSimpleAction.Type.StunOver));
            state = BaseState.Chasing;
            transform.Find("Stunned").gameObject.SetActive(false);
        }
    }
    public void GetStunned() {
        // Cancelling first takes the unit out of counterList before StunStart overwrites the
        // Chasing state that CancelAttack sets.
        CancelAttackIfAttacking();
        StunStart();
    }
    public bool IsStunned() {
        return state == BaseState.Stunned;
    }
    public virtual void GetCountered() {
        // The attack is cancelled, the unit is knocked 10 units away from the local player and
        // stunned. The position after the knockback is then sent, so peers place it on the same
        // spot.
        if (state == BaseState.Attacking) {
            CancelAttack();
        }
        Sound_Manager.PlaySound(Sound.Countered, GetPosition());
        Knockback(Player.instance.GetPosition(), 10f);
        StunStart();
        Multiplayer_Both.Send_UnitData(new Unit.Network_UnitTeleportTo(
            this,
            GetPosition()
        ));
    }
    protected void CancelAttack() {
        // Falls back to Chasing and keeps the target. The Attacking marker hides and the counter
        // entry is removed.
        if (IsDead()) {
            return;
        }
        state = BaseState.Chasing;
        if (transform.Find("Attacking") != null) {
            transform.Find("Attacking").gameObject.SetActive(false);
        }
        GameHandler.counterList.Remove(this);
    }
    protected void CancelAttackIfAttacking() {
        if (state == BaseState.Attacking) {
            CancelAttack();
        }
    }
    public void SetRoamPositionList(List<Vector3> roamPositionList, bool refreshCurrentRoamPosition) {
        // With refresh, the zeroed roam spot makes the next Roamer update pick a new one at once.
        // From then on spots come from this list instead of the headquarters.
        this.roamPositionList = roamPositionList;
        if (refreshCurrentRoamPosition) {
            this.roamTimer = 0f;
            this.roamPosition = default(Vector3);
        }
    }
    protected void TestDefaultWildernessPosition() {
        if (wildernessPosition == default(Vector3)) {
            wildernessPosition = headquarters.GetWildernessPosition(this);
        }
    }
    protected void TestDefaultRoamPosition() {
        // The timer is zeroed after the first pick, so the unit picks its next spot as soon as it
        // reaches the first one.
        if (roamPosition == default(Vector3)) {
            GetNewRoamPosition(true);
            roamTimer = 0f;
        }
    }
    protected void GetNewRoamPosition(bool firstRequest) {
        // Without a list the headquarters chooses, and firstRequest tells it whether this is the
        // initial pick. Either way the unit then lingers 5 to 10 seconds at the spot.
        if (roamPositionList == null) {
            roamPosition = headquarters.GetRoamPosition(this, firstRequest);
        } else {
            roamPosition = roamPositionList[UnityEngine.Random.Range(0, roamPositionList.Count)];
        }
        roamTimer = UnityEngine.Random.Range(5f, 10f);
    }
    protected void TestDefaultExtraCapturePointRoamPosition() {
        if (roamPosition == default(Vector3)) {
            GetNewExtraCapturePointRoamPosition(true);
            roamTimer = 0f;
        }
    }
    protected void GetNewExtraCapturePointRoamPosition(bool firstRequest) {
        // Requires extraCapturePoint to be set. The same 5 to 10 second linger applies as for
        // headquarters roaming.
        roamPosition = extraCapturePoint.GetRoamPosition(this, firstRequest);
        roamTimer = UnityEngine.Random.Range(5f, 10f);
    }
    public void SetStopFindTarget(bool set) {
        this.stop_FindTarget = set;
    }
    public void PlayAnimForced(UnitAnimType animType, int angle) {
        unitAnimation.PlayAnimForced(animType, angle);
    }
    public void TeleportToBehaviourPosition() {
        // Puts the unit straight onto its behaviour's spot and clears any wait. Behaviour types
        // without a case, Lane among them, leave the position unchanged. The Squad case requires
        // squad to be set.
        this.waitTimer = 0f;
        switch (behaviourType) {
            case BehaviourType.Defender:
                Vector3 defenderPosition = headquarters.GetDefenderPosition(this);
                this.transform.position = defenderPosition;
                break;
            case BehaviourType.Roamer:
                TestDefaultRoamPosition();
                this.transform.position = roamPosition;
                break;
            case BehaviourType.ExtraCapturePointDefender:
                TestDefaultExtraCapturePointRoamPosition();
                this.transform.position = roamPosition;
                break;
            case BehaviourType.FollowFollowable:
                if (followable != null && !followable.IsDead()) {
                    this.transform.position = followable.GetPosition();
                }
                break;
            case BehaviourType.Squad:
                this.transform.position = squad.GetUnitMoveTo(this);
                break;
        }
    }
    protected void UpdateBehaviourType() {
        // Lane, PlayerReinforcements, CastleDefender, CastleAttacker and DoNothing have no work
        // here. This runs only while LookingForTarget finds no target.
        switch (behaviourType) {
            default:
                break;
            case BehaviourType.DoNothing:
                break;
            case BehaviourType.Manual:
                UpdateBehaviour_Manual();
                break;
            case BehaviourType.NetworkDumb:
                UpdateBehaviour_NetworkDumb();
                break;
            case BehaviourType.FollowFollowable:
                UpdateBehaviour_FollowFollowable();
                break;
            case BehaviourType.Squad:
                UpdateBehaviour_Squad();
                break;
            case BehaviourType.Defender:
                UpdateBehaviour_Defender();
                break;
            case BehaviourType.Roamer:
                UpdateBehaviour_Roamer();
                break;
            case BehaviourType.Wilderness:
                UpdateBehaviour_Wilderness();
                break;
            case BehaviourType.ExtraCapturePointDefender:
                UpdateBehaviour_ExtraCapturePointDefender();
                break;
        }
    }
    protected void UpdateBehaviour_Manual() {
        // Only animates. Movement comes from MoveTo and MoveToTestDistance calls made from
        // outside.
        if (unitWalker.IsWalking()) {
            if (tester) {
                Debug.Log(unitSkeleton.GetActiveUnitAnim());
            }
            unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), GetUnitAnimType(UnitAnimType.Walk));
        } else {
            unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), GetUnitAnimType(UnitAnimType.Idle));
        }
    }
    protected void UpdateBehaviour_NetworkDumb() {
        if (unitWalker.IsWalking()) {
            unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), GetUnitAnimType(UnitAnimType.Walk));
        } else {
            unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), GetUnitAnimType(UnitAnimType.Idle));
        }
    }
    public void MoveTo(Vector3 pos) {
        // Clears the stopped flag and walks immediately. SetUnitFullState and SetUnitMoveTo use it
        // to apply peers' movement.
        visualUnit_Stopped.SetActive(false);
        unitWalker.MoveToImmediate(pos);
        unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), GetUnitAnimType(UnitAnimType.Walk));
    }
    public void MoveToTestDistance(Vector3 pos) {
        visualUnit_Stopped.SetActive(false);
        unitWalker.MoveToTestDistance(pos);
        unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), GetUnitAnimType(UnitAnimType.Walk));
    }
    protected void UpdateBehaviour_FollowFollowable() {
        // Two distances form a band: a stopped unit walks only when more than 60 away, and a
        // walking one stops once within 15. Example: stopped at 40 stays put, but walking at 40
        // keeps going until under 15. If the spot does not allow stopping, it relocates.
        if (IsStopped()) {
            if (Vector3.Distance(GetPosition(), lastFollowablePosition) > 60f) {
                visualUnit_Stopped.SetActive(false);
                unitWalker.MoveTo200ms(lastFollowablePosition, null);
                unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), GetUnitAnimType(UnitAnimType.Walk));
            } else {
                unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), GetUnitAnimType(UnitAnimType.Idle));
            }
        } else if (Vector3.Distance(GetPosition(), lastFollowablePosition) < 15f) {
            if (TryStopMoving()) {
                unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), GetUnitAnimType(UnitAnimType.Idle));
            } else {
                RelocateAroundHere();
            }
        } else {
            visualUnit_Stopped.SetActive(false);
            unitWalker.MoveTo200ms(lastFollowablePosition, null);
            unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), GetUnitAnimType(UnitAnimType.Walk));
        }
    }
    protected UnitWalker.DelOnPathCalculated SetFinalMovePosition(MyUtils.DelVoid_Vector3 SetPos) {
        // The returned path callback hands the path's last point to SetPos, so the stored
        // destination becomes the point the path really reaches and the 5-unit arrival test can be
        // met. A null or empty path leaves it unchanged.
        return delegate (Pathfinding.Path p) {
            if (p != null && p.vectorPath.Count > 0) {
                SetPos(p.vectorPath[p.vectorPath.Count - 1]);
            }
        };
    }
    protected void UpdateBehaviour_Roamer() {
        // Within 5 units counts as arrived. While farther away, the walk command is issued again
        // on every frame this behaviour runs.
        TestDefaultRoamPosition();
        if (Vector3.Distance(GetPosition(), roamPosition) > 5f) {
            visualUnit_Stopped.SetActive(false);
            unitWalker.MoveToTestDistance(roamPosition, StopOnArrival, SetFinalMovePosition(delegate (Vector3 pos) {
                roamPosition = pos;
            }));
            unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), GetUnitAnimType(UnitAnimType.Walk));
        } else {
            // Once arrived, the unit idles and counts the linger timer down, then picks the next
            // spot.
            if (IsStopped() || TryStopMoving()) {
                unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), GetUnitAnimType(UnitAnimType.Idle));
            }
            unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), GetUnitAnimType(UnitAnimType.Idle));
            roamTimer -= Time.deltaTime;
            if (roamTimer <= 0f) {
                GetNewRoamPosition(false);
            }
        }
    }
    protected void UpdateBehaviour_Wilderness() {
        // After the map ends, wilderness units stop and play the victory pose facing down instead
        // of moving.
        if (MapResults.IsMapOver()) {
            StopMoving();
            unitAnimation.MovementDir(new Vector3(0f, -1f), GetUnitAnimType(UnitAnimType.Victory));
            return;
        }
        TestDefaultWildernessPosition();
        if (Vector3.Distance(GetPosition(), wildernessPosition) > 5f) {
            visualUnit_Stopped.SetActive(false);
            unitWalker.MoveToTestDistance(wildernessPosition, StopOnArrival, SetFinalMovePosition(delegate (Vector3 pos) {
                wildernessPosition = pos;
            }));
            unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), GetUnitAnimType(UnitAnimType.Walk));
        } else {
            if (IsStopped() || TryStopMoving()) {
                unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), GetUnitAnimType(UnitAnimType.Idle));
            }
            unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), GetUnitAnimType(UnitAnimType.Idle));
            // Reaching the wilderness spot turns the unit into a roamer over the headquarters'
            // wilderness list, with the current roam spot reset.
            SetBehaviourType(BehaviourType.Roamer);
            SetRoamPositionList(headquarters.GetWildernessRoamPositionList(), true);
        }
    }
    protected void UpdateBehaviour_ExtraCapturePointDefender() {
        // Uses the same arrive-and-linger cycle as Roamer, but the spots come from
        // extraCapturePoint.
        TestDefaultExtraCapturePointRoamPosition();
        if (Vector3.Distance(GetPosition(), roamPosition) > 5f) {
            visualUnit_Stopped.SetActive(false);
            unitWalker.MoveToTestDistance(roamPosition, StopOnArrival, SetFinalMovePosition(delegate (Vector3 pos) {
                roamPosition = pos;
            }));
            unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), GetUnitAnimType(UnitAnimType.Walk));
        } else {
            if (IsStopped() || TryStopMoving()) {
                unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), GetUnitAnimType(UnitAnimType.Idle));
            }
            unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), GetUnitAnimType(UnitAnimType.Idle));
            roamTimer -= Time.deltaTime;
            if (roamTimer <= 0f) {
                GetNewExtraCapturePointRoamPosition(false);
            }
        }
    }
    protected void UpdateBehaviour_Defender() {
        // The headquarters is asked again every frame, so a defender follows its spot if the spot
        // moves.
        Vector3 defenderPosition = headquarters.GetDefenderPosition(this);
        if (Vector3.Distance(GetPosition(), defenderPosition) > 5f) {
            visualUnit_Stopped.SetActive(false);
            unitWalker.MoveToTestDistance(defenderPosition, StopOnArrival);
            unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), GetUnitAnimType(UnitAnimType.Walk));
        } else {
            if (IsStopped() || TryStopMoving()) {
                unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), GetUnitAnimType(UnitAnimType.Idle));
            }
            unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), GetUnitAnimType(UnitAnimType.Idle));
        }
    }
    protected void UpdateBehaviour_Squad() {
        // Uses the same 5-unit arrival rule around this unit's slot in the squad, which squad
        // supplies on each call.
        Vector3 moveTo = squad.GetUnitMoveTo(this);
        if (Vector3.Distance(GetPosition(), moveTo) > 5f) {
            visualUnit_Stopped.SetActive(false);
            unitWalker.MoveToTestDistance(moveTo, StopOnArrival);
            unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), GetUnitAnimType(UnitAnimType.Walk));
        } else {
            if (IsStopped() || TryStopMoving()) {
                if (!IsStopped()) {
                    StopMoving();
                    Debug.Log("force stop moving");
                }
            }
            unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), GetUnitAnimType(UnitAnimType.Idle));
        }
    }
    protected bool TryStopMoving() {
        // Returns true and stops the unit when the current spot allows stopping. Otherwise it
        // returns false, and CanStopHere has already cleared the stopped flag.
        if (CanStopHere()) {
            StopMoving();
            return true;
        }
        return false;
    }
    protected void StopMoving() {
        // Marks the unit stopped by showing VisualUnit_Stopped, then halts the walker.
        visualUnit_Stopped.SetActive(true);
        unitWalker.StopMoving();
    }
    protected bool IsStopped() {
        return visualUnit_Stopped.activeSelf;
    }
    protected virtual bool CanStopHere() {
        // Clears the stopped flag before testing. A unit that fails the test therefore reads as
        // moving even if it was stopped before.
        visualUnit_Stopped.SetActive(false);
        return CameraMap.CanStopHereR(GetPosition());
    }
    protected virtual void ResetAttackTimer() {
        // Offline, the delay is random between 0.5 and 2 minus 0.4 per level; in multiplayer it is
        // fixed at the midpoint of that range. Level 0 gives 0.5 to 2, or 1.25. Level 1 gives 0.5
        // to 1.6, or 1.05.
        if (Multiplayer.IsActive()) {
            attackTimer = ((2f - level * 0.4f - 0.5f) / 2f + 0.5f);
        } else {
            attackTimer = UnityEngine.Random.Range(0.5f, 2f - level * 0.4f);
        }
    }
    public void SetAttackTimerZero() {
        attackTimer = 0f;
    }
    public ITargetable GetTarget() {
        return target;
    }
    public bool CanSetTarget() {
        // A stunned or dead unit cannot take a new target. SetTargetForced still lets a living
        // unit clear its target.
        return state != BaseState.Stunned && !IsDead();
    }
    public void SetTarget(ITargetable newTarget) {
        // The usual transition: Chasing when a target is set, LookingForTarget when it is cleared.
        SetTarget(newTarget, BaseState.Chasing, BaseState.LookingForTarget);
    }
    public void SetTarget(ITargetable newTarget, int stateIfHasTarget, int stateIfNoTarget) {
        // Only the authority, or a game without multiplayer, changes targets here. Other peers
        // receive targets through SetUnitTarget, SetUnitFullState and SetUnitTargetAttack, which
        // call SetTargetForced directly.
        if (Multiplayer.InactiveOrHasAuthority()) {
            SetTargetForced(newTarget, stateIfHasTarget, stateIfNoTarget);
        }
    }
    public void SetTargetForced(ITargetable newTarget) {
        SetTargetForced(newTarget, BaseState.Chasing, BaseState.LookingForTarget);
    }
    /// <summary>
    /// Clearing is allowed unless dead, but a new target is refused while stunned or dead. The
    /// change is sent to peers only when the target really changes.
    /// </summary>
    public void SetTargetForced(ITargetable newTarget, int stateIfHasTarget, int stateIfNoTarget) {
        // Example: a unit holding A given B stores B, takes stateIfHasTarget and sends B. Given B
        // again, nothing changes and nothing is sent. Given null, it sends a clear and takes
        // stateIfNoTarget. Null while already targetless only resets the state.
        if (!IsDead() && (newTarget == null || CanSetTarget())) {
            if (newTarget == null) {
                if (target != null) {
                    Multiplayer_Both.Send_UnitData_ServerOnly(new Unit.Network_UnitTarget(
                        this,
                        newTarget
                    ));
                }
                target = newTarget;
                state = stateIfNoTarget;
            } else if (target != newTarget) {
                target = newTarget;
                if (HasNoTarget()) {
                    state = stateIfNoTarget;
                } else {
                    state = stateIfHasTarget;
                }
                Multiplayer_Both.Send_UnitData_ServerOnly(new Unit.Network_UnitTarget(
                    this,
                    newTarget
                ));
            }
        }
    }
    protected bool IsTargetDead(ITargetable target) {
        // Treats a null or untargetable target the same as a dead one, so callers can drop it in a
        // single test.
        return target == null || target.IsDead() || !target.CanBeTargeted();
    }
    protected bool IsTargetDeadOrTooFar(ITargetable target) {
        // Also counts a target more than 200 units away as lost.
        return target == null || target.IsDead() || !target.CanBeTargeted() || Vector3.Distance(target.GetPosition(), GetPosition()) > 200f;
    }
    public void ReinforcementsDie() {
        // Removes the unit at once without going through the Dead state, so no Network_UnitDeath,
        // sound or body follows. The dead flag makes a repeated call do nothing.
        if (!dead) {
            DestroySelf();
        }
    }
    protected void DestroySelf() {
        // The flag is set first so IsDead already holds for listeners of the broadcast below. The
        // unit then leaves every static list and counterList, tells its squad, and adds to its
        // side's death tallies. The UnitDied event comes before Destroy, which Unity carries out
        // at the end of the frame.
        dead = true;
        Unit.instanceList.Remove(this);
        Unit.enemyList.Remove(this);
        Unit.friendlyList.Remove(this);
        GameHandler.counterList.Remove(this);
        if (squad != null) {
            squad.UnitDied(this);
        }
        if (IsEnemy()) {
            Window_Info.AddDeadEnemy();
            MapResults.Trigger(MapResults.Type.EnemyDeath);
            GameState_Stats.AddStats(GameState_Stats.Type.UnitsKilled);
        } else {
            Window_Info.AddDeadFriendly();
            MapResults.Trigger(MapResults.Type.FriendlyDeath);
            GameState_Stats.AddStats(GameState_Stats.Type.UnitsLost);
        }
        Event_Speaker.Broadcast(Event_Trigger.UnitDied, this);
        UnityEngine.Object.Destroy(base.gameObject);
    }
    public bool IsFriendly() {
        return !IsEnemy();
    }
    public bool IsEnemy() {
        return IsEnemy(type);
    }
    public static bool IsEnemy(Type type) {
        // F-prefixed types are friendly. The rest, Cart included, and any value outside the enum
        // count as enemy.
        switch (type){
            case Unit.Type.FMinion:
            case Unit.Type.FArrow:
            case Unit.Type.FShielder:
            case Unit.Type.FStunner:
            case Unit.Type.FTrapper:
                return false;
            case Unit.Type.Minion:
            case Unit.Type.Arrow:
            case Unit.Type.Shielder:
            case Unit.Type.Stunner:
            case Unit.Type.Trapper:
            case Unit.Type.Cart:
            default:
                return true;
        }
    }
    public bool IsPlayer() {
        return false;
    }
    public bool IsDead() {
        // True as soon as the Dead state is set, which comes before DestroySelf. Death checks
        // therefore hold during the frame between the killing hit and removal.
        return state == BaseState.Dead || dead;
    }
    public bool IsNeutral() {
        return false;
    }
    public virtual void Knockback(Vector3 from, float distance) {
        // Pushes the unit directly away from the point `from`; z is zeroed after normalizing. A
        // raycast against GameHandler.layerMaskExceptObjects cuts the push short at the first hit.
        // Example: distance 10 with a wall 4 away moves the unit 4. A unit standing exactly on
        // `from` gets a zero direction and does not move.
        Vector3 difference = (transform.position - from).normalized;
        difference.z = 0f;
        RaycastHit2D raycastHit2D = TestRaycast(difference, distance);
        if (raycastHit2D.collider == null) { }
        else {
            distance = raycastHit2D.distance;
        }
        transform.position += difference * distance;
    }
    protected RaycastHit2D TestRaycast(Vector3 dir, float distance) {
        return TestRaycast(GetPosition(), dir, distance);
    }
    protected RaycastHit2D TestRaycast(Vector3 from, Vector3 dir, float distance) {
        // Uses GameHandler.layerMaskExceptObjects, unlike the target searches, which raycast with
        // no mask.
        return Physics2D.Raycast(from, dir, distance, GameHandler.layerMaskExceptObjects);
    }
    public virtual float GetSize() {
        // Zero in the base class. IsTargetTooFarToContinueAttack adds 30 to this.
        return 0f;
    }
    public virtual void AddAttacker() {
        // Called by FindTarget and TryGetBetterTarget on the target they return.
        attackerCount++;
    }
    public virtual void RemAttacker() {
        // Called when an attacker switches targets away from this unit or dies while targeting it.
        attackerCount--;
    }
    public virtual bool CanAddAttacker() {
        // Example: with 5 claims the unit is skipped by the unit and hero searches until one claim
        // is released.
        return attackerCount < 5;
    }
    public virtual float GetMoveSpeed() {
        return unitWalker.GetSpeed();
    }
    public virtual Vector3 GetMoveVector() {
        return unitWalker.GetLastMoveDir();
    }
    public Transform GetTransform() {
        return transform;
    }
    public virtual void PrepareToDieFromCombo() {
        // Freezes the unit for a combo kill: skeleton off, no behaviour, buttons and Attacking
        // marker hidden. The DoNothing state follows, in which UpdateState only deflects arrows.
        // The Attacking child must exist.
        StopMoving();
        unitSkeleton.enabled = false;
        behaviourType = BehaviourType.DoNothing;
        healthButtonsTrans.gameObject.SetActive(false);
        transform.Find("Attacking").gameObject.SetActive(false);
        state = BaseState.DoNothing;
    }
    public void ChangeLayerToEffectsCamera() {
        ChangeLayerToEffectsCamera(true);
    }
    public void ChangeLayerToEffectsCamera(bool set) {
        // Comparing this with null uses Unity's overloaded equality, so the call is skipped for a
        // unit that has already been destroyed.
        if (this != null && transform != null && transform.Find("Body") != null) {
            transform.Find("Body").gameObject.layer = (set ? 13 : 0);
        }
    }
    public void ChangeHealthButtonsLayerToEffectsCamera(bool set) {
        MyUtils.SetAllChildrenLayer(healthButtonsTrans, set ? 13 : 0);
    }
    protected void BodyFlashRed() {
        // Starts pure red and raises green and blue by 2 per second, so the body is white again
        // after half a second; the lambda returns true once it gets there. Reading .material gives
        // the renderer its own material instance, so only this unit flashes.
        float otherColor = 0f;
        Color color = new Color(1f, 0f, 0f);
        Material mat = transform.Find("Body").GetComponent<MeshRenderer>().material;
        FunctionUpdater.NewFunc(() => {
            otherColor += 2f * Time.deltaTime;
            color.g = otherColor;
            color.b = otherColor;
            mat.color = color;
            return otherColor >= 1f;
        }, string.Empty);
    }
    public static ITargetable GetEnemyTarget(Vector3 pos, float maxTargetDistance, ITargetable ignore = null, bool b_IgnoreTargetsBehindWalls = false) {
        // Finds the nearest enemy-side unit or enemy hero strictly inside maxTargetDistance,
        // skipping ignore and any dead, untargetable or fully claimed candidate. On equal distance
        // the one found first stays, and units come before heroes.
        ITargetable bestTarget = null;
        for (int i = 0; i < enemyList.Count; i++) {
            ITargetable tempTarget = enemyList[i];
            if (ignore != null && tempTarget == ignore) {
                continue;
            }
            if (tempTarget.IsDead()) {
                continue;
            }
            if (!tempTarget.CanAddAttacker() || !tempTarget.CanBeTargeted()) {
                continue;
            }
            if (Vector3.Distance(pos, tempTarget.GetPosition()) < maxTargetDistance) {
                // With the wall rule, a ray from pos toward the candidate must reach it. It passes
                // when it hits nothing or the candidate's own transform first, and fails on any
                // other collider.
                if (b_IgnoreTargetsBehindWalls) {
                    RaycastHit2D rayCast = Physics2D.Raycast(pos, (tempTarget.GetPosition() - pos).normalized, Vector3.Distance(pos, tempTarget.GetPosition()));
                    if (rayCast.collider == null || rayCast.collider.transform == tempTarget.GetTransform()) {
                    } else {
                        continue;
                    }
                }
                if (bestTarget == null) {
                    bestTarget = tempTarget;
                } else if (Vector3.Distance(pos, tempTarget.GetPosition()) < Vector3.Distance(pos, bestTarget.GetPosition())) {
                    bestTarget = tempTarget;
                }
            }
        }
        for (int i = 0; i < Hero.instanceList.Count; i++) {
            Hero tempTarget = Hero.instanceList[i];
            if (ignore != null && tempTarget == ignore) {
                continue;
            }
            if (!tempTarget.IsEnemy()) {
                continue;
            }
            if (tempTarget.IsDead()) {
                continue;
            }
            if (!tempTarget.CanAddAttacker() || !tempTarget.CanBeTargeted()) {
                continue;
            }
            if (Vector3.Distance(pos, tempTarget.GetPosition()) < maxTargetDistance) {
                if (b_IgnoreTargetsBehindWalls) {
                    RaycastHit2D rayCast = Physics2D.Raycast(pos, (tempTarget.GetPosition() - pos).normalized, Vector3.Distance(pos, tempTarget.GetPosition()));
                    if (rayCast.collider == null || rayCast.collider.transform == tempTarget.GetTransform()) {
                    } else {
                        continue;
                    }
                }
                if (bestTarget == null) {
                    bestTarget = tempTarget;
                } else if (Vector3.Distance(pos, tempTarget.GetPosition()) < Vector3.Distance(pos, bestTarget.GetPosition())) {
                    bestTarget = tempTarget;
                }
            }
        }
        return bestTarget;
    }
    public static ITargetable GetFriendlyTarget(Vector3 pos, float maxTargetDistance, ITargetable ignore = null, bool b_IgnoreTargetsBehindWalls = false) {
        // Searches friendly units, the local player, remote players on the friendly side, and
        // friendly heroes, in that order, keeping the nearest. The players are not checked against
        // the attacker cap.
        ITargetable bestTarget = null;
        for (int i = 0; i < friendlyList.Count; i++) {
            ITargetable tempTarget = friendlyList[i];
            if (ignore != null && tempTarget == ignore) {
                continue;
            }
            if (tempTarget.IsDead()) {
                continue;
            }
            if (!tempTarget.CanAddAttacker() || !tempTarget.CanBeTargeted()) {
                continue;
            }
            if (Vector3.Distance(pos, tempTarget.GetPosition()) < maxTargetDistance) {
                if (b_IgnoreTargetsBehindWalls) {
                    RaycastHit2D rayCast = Physics2D.Raycast(pos, (tempTarget.GetPosition() - pos).normalized, Vector3.Distance(pos, tempTarget.GetPosition()));
                    if (rayCast.collider == null || rayCast.collider.transform == tempTarget.GetTransform()) {
                    } else {
                        continue;
                    }
                }
                if (bestTarget == null) {
                    bestTarget = tempTarget;
                } else if (Vector3.Distance(pos, tempTarget.GetPosition()) < Vector3.Distance(pos, bestTarget.GetPosition())) {
                    bestTarget = tempTarget;
                }
            }
        }
        // The local player must be alive, targetable and strictly inside the range, and must pass
        // the same wall test as the units.
        if (!Player.instance.IsDead() && Player.instance.CanBeTargeted() && Vector3.Distance(pos, Player.instance.GetPosition()) < maxTargetDistance) {
            bool skip = false;
            if (b_IgnoreTargetsBehindWalls) {
                RaycastHit2D rayCast = Physics2D.Raycast(pos, (Player.instance.GetPosition() - pos).normalized, Vector3.Distance(pos, Player.instance.GetPosition()));
                if (rayCast.collider == null || rayCast.collider.transform == Player.instance.GetTransform()) {
                } else {
                    skip = true;
                }
            }
            if (!skip) {
                if (bestTarget == null) {
                    bestTarget = Player.instance;
                } else if (Vector3.Distance(pos, Player.instance.GetPosition()) < Vector3.Distance(pos, bestTarget.GetPosition())) {
                    bestTarget = Player.instance;
                }
            }
        }
        // Remote players on the enemy side are skipped, so only teammates of the local player are
        // candidates.
        foreach (RemotePlayer remotePlayer in RemotePlayer.instanceList) {
            if (ignore != null && remotePlayer == ignore) {
                continue;
            }
            if (remotePlayer.IsEnemy()) {
                continue;
            }
            if (remotePlayer.IsDead()) {
                continue;
            }
            if (!remotePlayer.CanBeTargeted()) {
                continue;
            }
            if (Vector3.Distance(pos, remotePlayer.GetPosition()) < maxTargetDistance) {
                if (b_IgnoreTargetsBehindWalls) {
                    RaycastHit2D rayCast = Physics2D.Raycast(pos, (remotePlayer.GetPosition() - pos).normalized, Vector3.Distance(pos, remotePlayer.GetPosition()));
                    if (rayCast.collider == null || rayCast.collider.transform == remotePlayer.GetTransform()) {
                    } else {
                        continue;
                    }
                }
                if (bestTarget == null) {
                    bestTarget = remotePlayer;
                } else if (Vector3.Distance(pos, remotePlayer.GetPosition()) < Vector3.Distance(pos, bestTarget.GetPosition())) {
                    bestTarget = remotePlayer;
                }
            }
        }
        for (int i = 0; i < Hero.instanceList.Count; i++) {
            Hero tempTarget = Hero.instanceList[i];
            if (ignore != null && tempTarget == ignore) {
                continue;
            }
            if (tempTarget.IsEnemy()) {
                continue;
            }
            if (tempTarget.IsDead()) {
                continue;
            }
            if (!tempTarget.CanAddAttacker() || !tempTarget.CanBeTargeted()) {
                continue;
            }
            if (Vector3.Distance(pos, tempTarget.GetPosition()) < maxTargetDistance) {
                if (b_IgnoreTargetsBehindWalls) {
                    RaycastHit2D rayCast = Physics2D.Raycast(pos, (tempTarget.GetPosition() - pos).normalized, Vector3.Distance(pos, tempTarget.GetPosition()));
                    if (rayCast.collider == null || rayCast.collider.transform == tempTarget.GetTransform()) {
                    } else {
                        continue;
                    }
                }
                if (bestTarget == null) {
                    bestTarget = tempTarget;
                } else if (Vector3.Distance(pos, tempTarget.GetPosition()) < Vector3.Distance(pos, bestTarget.GetPosition())) {
                    bestTarget = tempTarget;
                }
            }
        }
        return bestTarget;
    }
    public static ITargetable GetFriendlyTarget(Vector3 pos, float maxTargetDistance, List<ITargetable> ignoreList, bool b_IgnoreTargetsBehindWalls) {
        // Same search as the single-ignore version, but with every entry of ignoreList excluded,
        // the local player included. Null entries are passed over, an empty list excludes nothing,
        // and the list itself must not be null.
        ITargetable bestTarget = null;
        for (int i = 0; i < friendlyList.Count; i++) {
            ITargetable tempTarget = friendlyList[i];
            bool tempIgnore = false;
            for (int j = 0; j < ignoreList.Count; j++) {
                if (ignoreList[j] != null && tempTarget == ignoreList[j]) {
                    tempIgnore = true;
                }
            }
            if (tempIgnore) {
                continue;
            }
            if (tempTarget.IsDead()) {
                continue;
            }
            if (!tempTarget.CanAddAttacker() || !tempTarget.CanBeTargeted()) {
                continue;
            }
            if (Vector3.Distance(pos, tempTarget.GetPosition()) < maxTargetDistance) {
                if (b_IgnoreTargetsBehindWalls) {
                    RaycastHit2D rayCast = Physics2D.Raycast(pos, (tempTarget.GetPosition() - pos).normalized, Vector3.Distance(pos, tempTarget.GetPosition()));
                    if (rayCast.collider == null || rayCast.collider.transform == tempTarget.GetTransform()) {
                    } else {
                        continue;
                    }
                }
                if (bestTarget == null) {
                    bestTarget = tempTarget;
                } else if (Vector3.Distance(pos, tempTarget.GetPosition()) < Vector3.Distance(pos, bestTarget.GetPosition())) {
                    bestTarget = tempTarget;
                }
            }
        }
        bool tempIgnorePlayer = false;
        for (int i = 0; i < ignoreList.Count; i++) {
            if (ignoreList[i] == Player.instance) {
                tempIgnorePlayer = true;
            }
        }
        if (!tempIgnorePlayer && !Player.instance.IsDead() && Player.instance.CanBeTargeted() && Vector3.Distance(pos, Player.instance.GetPosition()) < maxTargetDistance) {
            if (b_IgnoreTargetsBehindWalls) {
                RaycastHit2D rayCast = Physics2D.Raycast(pos, (Player.instance.GetPosition() - pos).normalized, Vector3.Distance(pos, Player.instance.GetPosition()));
                if (rayCast.collider == null || rayCast.collider.transform == Player.instance.GetTransform()) {
                } else {
                    // The ignore flag is reused here, so a blocked line to the player drops the
                    // player the same way as an ignore entry.
                    tempIgnorePlayer = true;
                }
            }
            if (!tempIgnorePlayer) {
                if (bestTarget == null) {
                    bestTarget = Player.instance;
                } else if (Vector3.Distance(pos, Player.instance.GetPosition()) < Vector3.Distance(pos, bestTarget.GetPosition())) {
                    bestTarget = Player.instance;
                }
            }
        }
        foreach (RemotePlayer remotePlayer in RemotePlayer.instanceList) {
            bool tempIgnoreRemotePlayer = false;
            foreach (ITargetable otherTargetable in ignoreList) {
                if (otherTargetable != null && remotePlayer == otherTargetable) {
                    tempIgnoreRemotePlayer = true;
                }
            }
            if (tempIgnoreRemotePlayer) {
                continue;
            }
            if (remotePlayer.IsEnemy()) {
                continue;
            }
            if (remotePlayer.IsDead()) {
                continue;
            }
            if (!remotePlayer.CanBeTargeted()) {
                continue;
            }
            if (Vector3.Distance(pos, remotePlayer.GetPosition()) < maxTargetDistance) {
                if (b_IgnoreTargetsBehindWalls) {
                    RaycastHit2D rayCast = Physics2D.Raycast(pos, (remotePlayer.GetPosition() - pos).normalized, Vector3.Distance(pos, remotePlayer.GetPosition()));
                    if (rayCast.collider == null || rayCast.collider.transform == remotePlayer.GetTransform()) {
                    } else {
                        continue;
                    }
                }
                if (bestTarget == null) {
                    bestTarget = remotePlayer;
                } else if (Vector3.Distance(pos, remotePlayer.GetPosition()) < Vector3.Distance(pos, bestTarget.GetPosition())) {
                    bestTarget = remotePlayer;
                }
            }
        }
        for (int i = 0; i < Hero.instanceList.Count; i++) {
            Hero tempTarget = Hero.instanceList[i];
            bool tempIgnore = false;
            for (int j = 0; j < ignoreList.Count; j++) {
                if (ignoreList[j] != null && tempTarget == ignoreList[j]) {
                    tempIgnore = true;
                }
            }
            if (tempIgnore) {
                continue;
            }
            if (tempTarget.IsEnemy()) {
                continue;
            }
            if (tempTarget.IsDead()) {
                continue;
            }
            if (!tempTarget.CanAddAttacker() || !tempTarget.CanBeTargeted()) {
                continue;
            }
            if (Vector3.Distance(pos, tempTarget.GetPosition()) < maxTargetDistance) {
                if (b_IgnoreTargetsBehindWalls) {
                    RaycastHit2D rayCast = Physics2D.Raycast(pos, (tempTarget.GetPosition() - pos).normalized, Vector3.Distance(pos, tempTarget.GetPosition()));
                    if (rayCast.collider == null || rayCast.collider.transform == tempTarget.GetTransform()) {
                    } else {
                        continue;
                    }
                }
                if (bestTarget == null) {
                    bestTarget = tempTarget;
                } else if (Vector3.Distance(pos, tempTarget.GetPosition()) < Vector3.Distance(pos, bestTarget.GetPosition())) {
                    bestTarget = tempTarget;
                }
            }
        }
        return bestTarget;
    }
    public static ITargetable GetFriendlyTargetPrioritizeUnits(Vector3 pos, float maxTargetDistance, ITargetable ignore = null) {
        // Unlike GetFriendlyTarget there is no wall test and no hero search. The local player is
        // taken only when no friendly unit is in range, but remote players still compete on
        // distance with whatever was found.
        ITargetable bestTarget = null;
        for (int i = 0; i < friendlyList.Count; i++) {
            ITargetable tempTarget = friendlyList[i];
            if (ignore != null && tempTarget == ignore) {
                continue;
            }
            if (tempTarget.IsDead()) {
                continue;
            }
            if (!tempTarget.CanAddAttacker() || !tempTarget.CanBeTargeted()) {
                continue;
            }
            if (Vector3.Distance(pos, tempTarget.GetPosition()) < maxTargetDistance) {
                if (bestTarget == null) {
                    bestTarget = tempTarget;
                } else if (Vector3.Distance(pos, tempTarget.GetPosition()) < Vector3.Distance(pos, bestTarget.GetPosition())) {
                    bestTarget = tempTarget;
                }
            }
        }
        if (bestTarget == null && !Player.instance.IsDead() && Player.instance.CanBeTargeted() && Vector3.Distance(pos, Player.instance.GetPosition()) < maxTargetDistance) {
            if (bestTarget == null) {
                bestTarget = Player.instance;
            } else if (Vector3.Distance(pos, Player.instance.GetPosition()) < Vector3.Distance(pos, bestTarget.GetPosition())) {
                bestTarget = Player.instance;
            }
        }
        foreach (RemotePlayer remotePlayer in RemotePlayer.instanceList) {
            if (ignore != null && remotePlayer == ignore) {
                continue;
            }
            if (remotePlayer.IsEnemy()) {
                continue;
            }
            if (remotePlayer.IsDead()) {
                continue;
            }
            if (!remotePlayer.CanBeTargeted()) {
                continue;
            }
            if (Vector3.Distance(pos, remotePlayer.GetPosition()) < maxTargetDistance) {
                if (bestTarget == null) {
                    bestTarget = remotePlayer;
                } else if (Vector3.Distance(pos, remotePlayer.GetPosition()) < Vector3.Distance(pos, bestTarget.GetPosition())) {
                    bestTarget = remotePlayer;
                }
            }
        }
        return bestTarget;
    }
    /// <summary>
    /// Among living attackers within their counter distance, only the highest priority group is
    /// kept, and the nearest of that group is chosen. Every kept entry has the same priority, so
    /// the first one stands for the group.
    /// </summary>
    public static ICounterable GetPlayerCounterTarget_FromAttackers() {
        // Example: a stunned attacker at 10 units has priority 1, and an unstunned one at 40 has
        // priority 10 and is inside its 45 limit. So the farther, unstunned one is chosen.
        // counterList holds enemies that began an attack and have not hit, cancelled or died.
        Vector3 pos = Player.instance.GetPosition();
        List<ICounterable> counterableList = new List<ICounterable>();
        for (int i = 0; i < GameHandler.counterList.Count; i++) {
            ICounterable tempCounterable = GameHandler.counterList[i];
            if (tempCounterable.IsDead()) {
                continue;
            }
            if (counterableList.Count == 0) {
                if (Vector3.Distance(pos, tempCounterable.GetPosition()) < tempCounterable.GetMaxCounterDistance()) {
                    counterableList.Add(tempCounterable);
                }
            } else if (Vector3.Distance(pos, tempCounterable.GetPosition()) < tempCounterable.GetMaxCounterDistance()) {
                // A higher priority drops everything gathered so far. A lower one is skipped. An
                // equal one joins the group.
                if (tempCounterable.GetCounterPriority() > counterableList[0].GetCounterPriority()) {
                    counterableList.Clear();
                } else if (tempCounterable.GetCounterPriority() < counterableList[0].GetCounterPriority()) {
                    continue;
                }
                counterableList.Add(tempCounterable);
            }
        }
        ICounterable bestTarget = null;
        for (int i = 0; i < counterableList.Count; i++) {
            ICounterable tempCounterable = counterableList[i];
            if (bestTarget == null) {
                bestTarget = tempCounterable;
            } else if (Vector3.Distance(pos, tempCounterable.GetPosition()) < Vector3.Distance(pos, bestTarget.GetPosition())) {
                bestTarget = tempCounterable;
            }
        }
        return bestTarget;
    }
    public static ICounterable GetPlayerCounterTarget() {
        // Uses the same priority and distance rule as GetPlayerCounterTarget_FromAttackers, but
        // candidates are every enemy-side unit and hero within 50 of the player, attacking or not.
        // The foreach casts each entry to ICounterable, so every unit and hero returned must
        // implement it.
        Vector3 pos = Player.instance.GetPosition();
        List<ICounterable> counterableList = new List<ICounterable>();
        foreach (ICounterable tempCounterable in GetUnitsInsideAoeArea(pos, 50f, true)) {
            if (tempCounterable.IsDead()) {
                continue;
            }
            if (counterableList.Count == 0) {
                if (Vector3.Distance(pos, tempCounterable.GetPosition()) < tempCounterable.GetMaxCounterDistance()) {
                    counterableList.Add(tempCounterable);
                }
            } else if (Vector3.Distance(pos, tempCounterable.GetPosition()) < tempCounterable.GetMaxCounterDistance()) {
                if (tempCounterable.GetCounterPriority() > counterableList[0].GetCounterPriority()) {
                    counterableList.Clear();
                } else if (tempCounterable.GetCounterPriority() < counterableList[0].GetCounterPriority()) {
                    continue;
                }
                counterableList.Add(tempCounterable);
            }
        }
        ICounterable bestTarget = null;
        foreach (ICounterable tempCounterable in counterableList) {
            if (bestTarget == null) {
                bestTarget = tempCounterable;
            } else if (Vector3.Distance(pos, tempCounterable.GetPosition()) < Vector3.Distance(pos, bestTarget.GetPosition())) {
                bestTarget = tempCounterable;
            }
        }
        return bestTarget;
    }
    public static List<ITargetable> PlayerComboAttack(Vector3 playerPosition, Player.Combo combo, Vector3 aimVector, float fov, float distance) {
        Vector3 position = playerPosition;
        // Hits enemy-side units and heroes in the aim cone. Spike also adds everything within 20
        // units in a 120 cone, skipping entries already listed.
        List<ITargetable> list = GetUnitsInsideFovArea(position, aimVector, fov, distance, true);
        if (combo == Player.Combo.Spike) {
            List<ITargetable> spikeList = GetUnitsInsideFovArea(position, aimVector, 120f, 20f, true);
            foreach (ITargetable dmg in spikeList) {
                if (list.IndexOf(dmg) == -1) {
                    list.Add(dmg);
                }
            }
        }
        foreach (ITargetable dmg in list) {
            // Combos in the first group remove the static body and those in the second keep it;
            // any other combo leaves the setting as it is.
            switch (combo) {
                case Player.Combo.SuperSlash:
                case Player.Combo.Spike:
                case Player.Combo.Flurry:
                case Player.Combo.SuperSelf:
                case Player.Combo.Whirlwind:
                    if (dmg is Unit) {
                        (dmg as Unit).SetSpawnStaticDeadBody(false);
                    }
                    break;
                case Player.Combo.Refresh:
                case Player.Combo.Earthshatter:
                case Player.Combo.Inspire:
                case Player.Combo.Shield:
                case Player.Combo.Bolt:
                case Player.Combo.Healing:
                    if (dmg is Unit) {
                        (dmg as Unit).SetSpawnStaticDeadBody(true);
                    }
                    break;
            }
            // Each target takes the combo and then a knockback of 3 from the player's position.
            // ComboKills grows by the number of targets hit, whether they died or not.
            dmg.DamagePlayerCombo(combo);
            dmg.Knockback(position, 3f);
        }
        GameState_Stats.AddStats(GameState_Stats.Type.ComboKills, list.Count);
        return list;
    }
    public static List<ITargetable> PlayerAttacked(Vector3 aimVector, float fov,float distance, int damage, ITargetable attacker) {
        // Each target receives `damage` separate All presses, each removing one button. Example:
        // damage 3 on a unit with 2 buttons: the first press removes one, the second kills it, and
        // the third returns false because the unit is already dead.
        Vector3 position = attacker.GetPosition();
        List<ITargetable> list = GetUnitsInsideFovArea(position, aimVector, fov, distance, true);
        foreach (ITargetable dmg in list) {
            for (int i = 0; i < damage; i++) {
                dmg.Damage(Player.GamepadButton.All, attacker);
            }
            dmg.Knockback(position, 3f);
        }
        return list;
    }
    public static bool PlayerAttack(Vector3 aimVector, float fov, float distance, Player.GamepadButton gamepadButton, ITargetable playerTarget, ITargetable attacker) {
        // Vector3.Angle gives the unsigned angle in degrees, from 0 to 180, so fov is the largest
        // angle allowed on either side of the aim. Example: with fov 45, a target 30 degrees off
        // aim and inside distance is hit.
        Vector3 aimDir = aimVector;
        Vector3 targetPos = playerTarget.GetPosition();
        Vector3 pos = attacker.GetPosition();
        if (Vector3.Distance(targetPos, pos) < distance) {
            float distanceFromCursor = Vector3.Angle(aimDir, targetPos - pos);
            if (distanceFromCursor < fov) {
                // While Combo_SuperSelf is active, the body spawn is turned off before the press
                // and turned back on when the press fails. Only a press that lands keeps it off.
                if (Combo_SuperSelf.IsActive() && playerTarget is Unit) {
                    (playerTarget as Unit).SetSpawnStaticDeadBody(false);
                }
                bool success = playerTarget.Damage(gamepadButton, attacker);
                if (!success) {
                    if (Combo_SuperSelf.IsActive() && playerTarget is Unit) {
                        (playerTarget as Unit).SetSpawnStaticDeadBody(true);
                    }
                    // A failed press pushes the target back 3 units. A landed press that does not
                    // kill already knocked it back inside Damage.
                    playerTarget.Knockback(pos, 3f);
                }
                return success;
            }
        }
        return false;
    }
    public static List<Unit> GetFullUnitList() {
        // Returns the registry list itself, not a copy, so a caller that changes it changes the
        // registry.
        return instanceList;
    }
    public static ITargetable GetClosestTargetUnit(Vector3 position, float range, bool teamIsEnemy) {
        // Finds the nearest unit of the given side strictly inside range, with no dead, claim or
        // targetable checks and no heroes or players.
        ITargetable bestTarget = null;
        for (int i = 0; i < instanceList.Count; i++) {
            ITargetable tempTarget = instanceList[i];
            if (tempTarget.IsEnemy() != teamIsEnemy) {
                continue;
            }
            if (Vector3.Distance(position, tempTarget.GetPosition()) < range) {
                if (bestTarget == null) {
                    bestTarget = tempTarget;
                } else if (Vector3.Distance(position, tempTarget.GetPosition()) < Vector3.Distance(position, bestTarget.GetPosition())) {
                    bestTarget = tempTarget;
                }
            }
        }
        return bestTarget;
    }
    public static ITargetable GetClosestTarget(Vector3 aimVector) {
        // With no aim, the search circles the player with range 55. With aim, the centre moves by
        // 15 times aimVector and the range is 40; Combo_SuperSelf overrides the range to 80 after
        // the shift. Example: a player at the origin aiming (1,0) searches around (15,0) within
        // 40.
        Vector3 position = Player.instance.transform.position;
        float range = 40f;
        if (aimVector.x == 0f && aimVector.y == 0f) {
            range = 55f;
        } else {
            position += aimVector * 15f;
        }
        if (Combo_SuperSelf.IsActive()) {
            range = 80f;
        }
        ITargetable bestTarget = null;
        for (int i = 0; i < enemyList.Count; i++) {
            ITargetable tempTarget = enemyList[i];
            if (Vector3.Distance(position, tempTarget.GetPosition()) < range) {
                if (bestTarget == null) {
                    bestTarget = tempTarget;
                } else if (Vector3.Distance(position, tempTarget.GetPosition()) < Vector3.Distance(position, bestTarget.GetPosition())) {
                    bestTarget = tempTarget;
                }
            }
        }
        // A hero closer than the best unit replaces it. Hero.GetClosestTarget applies the same
        // centre and range.
        ITargetable newBestTarget = Hero.GetClosestTarget(position, range, true);
        if (newBestTarget != null) {
            if (bestTarget == null) {
                bestTarget = newBestTarget;
            } else if (Vector3.Distance(position, newBestTarget.GetPosition()) < Vector3.Distance(position, bestTarget.GetPosition())) {
                bestTarget = newBestTarget;
            }
        }
        return bestTarget;
    }
    public static List<ITargetable> GetUnitsInsideFovArea(Vector3 pos, Vector3 aimVector, float fov, float distance, bool teamIsEnemy) {
        // Collects every unit of the chosen side inside the cone and within distance inclusive,
        // then the heroes, then the local player when searching the friendly side. No dead or
        // targetable checks are made.
        List<ITargetable> list = new List<ITargetable>();
        List<Unit> unitList;
        if (teamIsEnemy) {
            unitList = enemyList;
        } else {
            unitList = friendlyList;
        }
        for (int i = 0; i < unitList.Count; i++) {
            ITargetable tempTarget = unitList[i];
            if (MyUtils.IsPosInsideFov(pos, aimVector, tempTarget.GetPosition(), fov) && Vector3.Distance(pos, tempTarget.GetPosition()) <= distance) {
                list.Add(tempTarget);
            }
        }
        foreach (ITargetable hero in Hero.GetHeroesInsideFovArea(pos, aimVector, fov, distance, teamIsEnemy)) {
            list.Add(hero);
        }
        if (!teamIsEnemy && MyUtils.IsPosInsideFov(pos, aimVector, Player.instance.GetPosition(), fov) && Vector3.Distance(pos, Player.instance.GetPosition()) <= distance) {
            list.Add(Player.instance);
        }
        return list;
    }
    public static List<ITargetable> GetUnitsInsideAoeArea(Vector3 pos, float distance, bool teamIsEnemy) {
        // Same as the cone version but for a full circle: units of one side, heroes, and the local
        // player for the friendly side, all within distance inclusive.
        List<ITargetable> list = new List<ITargetable>();
        List<Unit> unitList;
        if (teamIsEnemy) {
            unitList = enemyList;
        } else {
            unitList = friendlyList;
        }
        for (int i = 0; i < unitList.Count; i++) {
            ITargetable tempTarget = unitList[i];
            if (Vector3.Distance(pos, tempTarget.GetPosition()) <= distance) {
                list.Add(tempTarget);
            }
        }
        foreach (ITargetable hero in Hero.GetHeroesInsideAoeArea(pos, distance, teamIsEnemy)) {
            list.Add(hero);
        }
        if (!teamIsEnemy && Vector3.Distance(pos, Player.instance.GetPosition()) <= distance) {
            list.Add(Player.instance);
        }
        return list;
    }
    public static void SetAllUnitsAnyHealthButton(bool set) {
        // Casts every enemyList entry to Enemy. A unit of another class would give null and throw,
        // so the list must hold only Enemy units.
        foreach (Unit unit in enemyList) {
            Enemy enemy = unit as Enemy;
            enemy.SetHealthButtonsAsAny(set);
        }
    }
    public static void SetAllUnitsMaximumHealthButtons(int n) {
        // Same cast rule as SetAllUnitsAnyHealthButton: every entry must be an Enemy.
        foreach (Unit unit in enemyList) {
            Enemy enemy = unit as Enemy;
            enemy.SetHealthButtonsToNMaximum(n);
        }
    }
    public static void SetAllUnitsLayerToEffectsCamera(bool set) {
        // Only enemy-side units are moved between layers. Friendly units keep theirs.
        foreach (Unit unit in enemyList) {
            unit.ChangeLayerToEffectsCamera(set);
        }
    }
    public static void SetAllUnitsHealthButtonsLayerToEffectsCamera(bool set) {
        foreach (Unit unit in enemyList) {
            unit.ChangeHealthButtonsLayerToEffectsCamera(set);
        }
    }
    public static Transform GetPrefab(Unit.Type type) {
        // Any value without its own case falls through default to the Minion prefab.
        switch (type) {
            default:
            case Unit.Type.Minion:
                return GameHandler.pfEnemy_Minion;
            case Unit.Type.Arrow:
                return GameHandler.pfEnemy_Arrow;
            case Unit.Type.Shielder:
                return GameHandler.pfEnemy_Shielder;
            case Unit.Type.Stunner:
                return GameHandler.pfEnemy_Stunner;
            case Unit.Type.Trapper:
                return GameHandler.pfEnemy_Trapper;
            case Unit.Type.Cart:
                return GameHandler.pfEnemy_Cart;
            case Unit.Type.FMinion:
                return GameHandler.pfFriendly_Minion;
            case Unit.Type.FArrow:
                return GameHandler.pfFriendly_Arrow;
            case Unit.Type.FShielder:
                return GameHandler.pfFriendly_Shielder;
            case Unit.Type.FStunner:
                return GameHandler.pfFriendly_Stunner;
            case Unit.Type.FTrapper:
                return GameHandler.pfFriendly_Trapper;
        }
    }
    public static void SetUnitSpawn(Unit.Network_UnitSpawn networkUnitSpawn) {
        // Spawns the unit as NetworkDumb, so it never searches for targets itself. Then it
        // replaces the id that Awake took with the sender's, so later messages find this unit.
        Unit unit = GameHandler.SpawnUnit(networkUnitSpawn.type, networkUnitSpawn.position, BehaviourType.NetworkDumb, networkUnitSpawn.level);
        unit.SetUniqueId(networkUnitSpawn.uniqueId);
    }
    public static void SetUnitFullState(Unit.Network_UnitFullState networkUnitFullState) {
        // An unknown id is ignored. The target is applied first, and only when it differs, so an
        // unchanged target sends nothing.
        Unit unit = GetUnitWithUniqueId(networkUnitFullState.uniqueId);
        if (unit != null) {
            // Forced, as SetUnitTarget does: a client has no authority to set targets itself.
            if (unit.GetTarget() != networkUnitFullState.target) unit.SetTargetForced(networkUnitFullState.target);
            // A zero moveTo means the sender was not walking. A unit more than 20 units off is
            // teleported, and smaller drift is left alone. Example: local (0,0) and reported
            // (25,0) teleports; (15,0) does not.
            if (networkUnitFullState.moveTo != Vector3.zero) {
                float positionDistance = Vector3.Distance(networkUnitFullState.position, unit.GetPosition());
                if (positionDistance > 20f) {
                    unit.TeleportTo(networkUnitFullState.position);
                }
                // A unit that has a target is left to its attack state rather than walked, even if
                // the sender was moving.
                if (networkUnitFullState.target == null) {
                    unit.MoveTo(networkUnitFullState.moveTo);
                }
            } else if (Vector3.Distance(networkUnitFullState.position, unit.GetPosition()) > 20f) {
                unit.TeleportTo(networkUnitFullState.position);
            }
        }
    }
    public static void SetUnitDeath(Unit.Network_UnitDeath networkUnitDeath) {
        // The death is applied 0.02 seconds later through SuicideVisual, which skips a unit
        // already dead.
        Unit unit = GetUnitWithUniqueId(networkUnitDeath.uniqueId);
        if (unit != null) {
            FunctionTimer.NewTimer(unit.SuicideVisual, 0.02f);
        }
    }
    public static void SetUnitTarget(Unit.Network_UnitTarget networkUnitTarget) {
        // The target id is resolved on this side, and SetTargetForced applies it even without
        // authority.
        Unit unit = GetUnitWithUniqueId(networkUnitTarget.uniqueId);
        if (unit != null) {
            ITargetable newTarget = GameHandler.GetITargetableWithUniqueId(networkUnitTarget.targetUniqueId);
            unit.SetTargetForced(newTarget);
        }
    }
    public static void SetUnitMoveTo(Unit.Network_UnitMoveTo networkUnitMoveTo) {
        Unit unit = GetUnitWithUniqueId(networkUnitMoveTo.uniqueId);
        if (unit != null) {
            unit.MoveTo(networkUnitMoveTo.moveTo);
        }
    }
    public static void SetUnitSimpleAction(Unit.Network_UnitSimpleAction networkUnitSimpleAction) {
        // The action byte selects the handler, and extraData carries whatever that action wrote
        // after it.
        Unit unit = GetUnitWithUniqueId(networkUnitSimpleAction.uniqueId);
        if (unit != null) {
            switch (networkUnitSimpleAction.type) {
                case Unit.Network_UnitSimpleAction.Type.PlayerDamage:
                    // The PlayerDamage payload is the attacker written by Damage(GamepadButton,
                    // ...); All is passed so the hit always matches and removes one button,
                    // mirroring the sender.
                    ITargetable attacker = new Multiplayer.Network_ExtraData_ITargetable(networkUnitSimpleAction.extraData).target;
                    unit.Damage_Multiplayer(Player.GamepadButton.All, attacker);
                    break;
                case Unit.Network_UnitSimpleAction.Type.StunStart:
                    // StunStart calls Send_UnitData, so IgnoreSendData is raised only for the
                    // length of GetStunned and lowered straight after.
                    Multiplayer_Both.IgnoreSendData = true;
                    unit.GetStunned();
                    Multiplayer_Both.IgnoreSendData = false;
                    break;
                case Unit.Network_UnitSimpleAction.Type.StunOver:
                    unit.StunOver();
                    break;
                // The special skill cases cast the unit to the subclass named in the action. A
                // message for a unit of another class gives null and throws.
                case Unit.Network_UnitSimpleAction.Type.SpecialSkill_Minion_Anim:
                    (unit as Enemy_Minion).Multiplayer_SpecialSkill_Anim(new Multiplayer.Network_ExtraData_Vector2(networkUnitSimpleAction.extraData).vec);
                    break;
                case Unit.Network_UnitSimpleAction.Type.SpecialSkill_Minion_FireRock:
                    (unit as Enemy_Minion).Multiplayer_SpecialSkill_FireRock(new Multiplayer.Network_ExtraData_ITargetable(networkUnitSimpleAction.extraData).target);
                    break;
                case Unit.Network_UnitSimpleAction.Type.SpecialSkill_Shielder_Anim:
                    (unit as Enemy_Shielder).Multiplayer_SpecialSkill_Anim(new Multiplayer.Network_ExtraData_Vector2(networkUnitSimpleAction.extraData).vec);
                    break;
                case Unit.Network_UnitSimpleAction.Type.SpecialSkill_Arrow_Anim_1:
                    (unit as Enemy_Arrow).Multiplayer_SpecialSkill_Anim_1(new Multiplayer.Network_ExtraData_ITargetable(networkUnitSimpleAction.extraData).target);
                    break;
                case Unit.Network_UnitSimpleAction.Type.SpecialSkill_Arrow_Anim_2:
                    (unit as Enemy_Arrow).Multiplayer_SpecialSkill_Anim_2(new Multiplayer.Network_ExtraData_ITargetable(networkUnitSimpleAction.extraData).target);
                    break;
                case Unit.Network_UnitSimpleAction.Type.SpecialSkill_Arrow_Anim_3:
                    (unit as Enemy_Arrow).Multiplayer_SpecialSkill_Anim_3(new Multiplayer.Network_ExtraData_ITargetable(networkUnitSimpleAction.extraData).target);
                    break;
            }
        }
    }
    public static void SetUnitTeleportTo(Unit.Network_UnitTeleportTo networkUnitTeleportTo) {
        // Snaps the unit to the sent position, as GetCountered on the sender left it.
        Unit unit = GetUnitWithUniqueId(networkUnitTeleportTo.uniqueId);
        if (unit != null) {
            unit.TeleportTo(networkUnitTeleportTo.position);
        }
    }
    public static void SetUnitTargetAttack(Unit.Network_UnitTargetAttack networkUnitTargetAttack) {
        // Mirrors the sender's Attack: the unit snaps to the position it attacked from, zeroes the
        // attack timer, and reserves that position on a building target. Then it stops and takes
        // the target through SetTargetForced.
        Unit unit = GetUnitWithUniqueId(networkUnitTargetAttack.uniqueId);
        if (unit != null) {
            ITargetable newTarget = GameHandler.GetITargetableWithUniqueId(networkUnitTargetAttack.targetUniqueId);
            unit.TeleportTo(networkUnitTargetAttack.position);
            unit.SetAttackTimerZero();
            if (newTarget is Building) {
                (newTarget as Building).SetUnitAttackPosition(unit, networkUnitTargetAttack.position);
            }
            unit.StopMoving();
            unit.SetTargetForced(newTarget);
        }
    }
    public Unit.Network_UnitSpawn GetNetwork_UnitSpawn() {
        // Builders for the outgoing messages, each copying the fields its struct's constructor
        // reads from this unit.
        return new Unit.Network_UnitSpawn(this);
    }
    public Unit.Network_UnitFullState GetNetwork_UnitFullState() {
        return new Unit.Network_UnitFullState(this);
    }
    public Unit.Network_UnitDeath GetNetwork_UnitDeath() {
        return new Unit.Network_UnitDeath(this);
    }
    protected class BaseState {
        public const int Wait = 0;
        public const int DoNothing = 1;
        public const int ForcedMovement = 2;
        public const int LookingForTarget = 3;
        public const int Chasing = 4;
        public const int RelocatingAroundTarget = 5;
        public const int Attacking = 6;
        public const int Stunned = 7;
        public const int Dead = 8;
    }
    public enum AttackType {
        Melee,
        Ranged
    }
    /// <summary>
    /// UpdateBehaviourType acts on DoNothing, Manual, NetworkDumb, Squad, FollowFollowable,
    /// Defender, Roamer, Wilderness and ExtraCapturePointDefender. The others have no case there.
    /// </summary>
    public enum BehaviourType {
        Lane,
        PlayerReinforcements,
        DoNothing,
        Manual,
        NetworkDumb,
        Squad,
        FollowFollowable,
        Defender,
        Roamer,
        ExtraCapturePointDefender,
        Wilderness,
        CastleDefender,
        CastleAttacker
    }
    /// <summary>
    /// Network_UnitSpawn writes this as one byte, so the order of members is part of the message
    /// format.
    /// </summary>
    public enum Type {
        Minion,
        Arrow,
        Shielder,
        Stunner,
        Trapper,
        Cart,
        FMinion,
        FArrow,
        FShielder,
        FStunner,
        FTrapper
    }
    /// <summary>
    /// Every message struct below implements this interface. Its Save writes the data type byte
    /// first, then the fields, and its Load reads from the first field onward.
    /// </summary>
    public interface Network_UnitData {
        Network_UnitData_Type GetDataType();
        byte[] Save();
        byte GetNetworkTypeByte();
        bool DoSendAsReliable();
    }
    /// <summary>
    /// Save writes this as the first byte of every message, so reordering the members changes what
    /// is sent.
    /// </summary>
    public enum Network_UnitData_Type {
        Spawn,
        FullState,
        Death,
        SimpleAction,
        Target,
        MoveTo,
        TeleportTo,
        TargetAttack,
    }
    /// <summary>
    /// Layout after the type byte: id 2 bytes, position 4 bytes, unit type 1 byte, level 1 byte.
    /// Load reads the id at offset 0, so it expects the array with the leading type byte already
    /// removed.
    /// </summary>
    public struct Network_UnitSpawn : Network_UnitData {
        public ushort uniqueId;
        public Vector3 position;
        public Type type;
        public int level;

        public Network_UnitSpawn(Unit unit) {
            this.uniqueId = unit.uniqueId;
            this.position = unit.GetPosition();
            this.type = unit.type;
            this.level = unit.level;
        }

        public Network_UnitData_Type GetDataType() {
            return Network_UnitData_Type.Spawn;
        }
        public byte GetNetworkTypeByte() {
            return 48;
        }
        public bool DoSendAsReliable() {
            return true;
        }
        public byte[] Save() {
            List<byte> _byteList = new List<byte>() {
                (byte)GetDataType()
            };
            _byteList.AddRange(MyUtils.Save_ByteUShort(uniqueId));
            _byteList.AddRange(MyUtils.Save_BytePos(position));
            _byteList.Add((byte)type);
            // level is cast to byte, so only 0 to 255 arrive intact; larger values wrap.
            _byteList.Add((byte)level);
            return _byteList.ToArray();
        }
        public static Network_UnitSpawn Load(byte[] byteArr) {
            Network_UnitSpawn networkUnitSpawn;
            networkUnitSpawn.uniqueId = MyUtils.Load_ByteUShort(byteArr, 0);
            networkUnitSpawn.position = MyUtils.Load_BytePos(byteArr, 2);
            networkUnitSpawn.type = (Type)byteArr[6];
            networkUnitSpawn.level = byteArr[7];
            return networkUnitSpawn;
        }
    }
    /// <summary>
    /// Layout after the type byte: id, position, moveTo, last move direction and target id. Only
    /// this message returns false from DoSendAsReliable.
    /// </summary>
    public struct Network_UnitFullState : Network_UnitData {
        public ushort uniqueId;
        public Vector3 position;
        public Vector3 moveTo;
        public Vector3 lastMoveDir;
        public ITargetable target;

        public Network_UnitFullState(Unit unit) {
            this.uniqueId = unit.uniqueId;
            this.position = unit.GetPosition();
            // A unit that is not walking sends a zero moveTo, which SetUnitFullState reads as not
            // walking.
            if (unit.unitWalker.IsWalking()) {
                this.moveTo = unit.unitWalker.GetFinalPathPosition();
            } else {
                this.moveTo = Vector3.zero;
            }
            this.lastMoveDir = unit.unitWalker.GetLastMoveDir();
            this.target = unit.GetTarget();
        }

        public Network_UnitData_Type GetDataType() {
            return Network_UnitData_Type.FullState;
        }
        public byte GetNetworkTypeByte() {
            return 49;
        }
        public bool DoSendAsReliable() {
            return false;
        }
        public byte[] Save() {
            List<byte> _byteList = new List<byte>() {
                (byte)GetDataType()
            };
            _byteList.AddRange(MyUtils.Save_ByteUShort(uniqueId));
            _byteList.AddRange(MyUtils.Save_BytePos(position));
            _byteList.AddRange(MyUtils.Save_BytePos(moveTo));
            _byteList.AddRange(MyUtils.Save_ByteDir(lastMoveDir));
            // A null target is written as two zero bytes, the same as the target id 0 that
            // Network_UnitTarget writes for null.
            if (target == null) {
                _byteList.AddRange(new byte[2]);
            } else {
                _byteList.AddRange(MyUtils.Save_ByteUShort(target.GetUniqueId()));
            }
            return _byteList.ToArray();
        }
        public static Network_UnitFullState Load(byte[] byteArr) {
            Network_UnitFullState networkUnitFullState;
            // Offsets: id 0 to 1, position 2 to 5, moveTo 6 to 9, direction 10 to 11, target id 12
            // to 13. They match Save once its leading type byte is removed. The target is resolved
            // here, at load time.
            networkUnitFullState.uniqueId = MyUtils.Load_ByteUShort(byteArr, 0);
            networkUnitFullState.position = MyUtils.Load_BytePos(byteArr, 2);
            networkUnitFullState.moveTo = MyUtils.Load_BytePos(byteArr, 6);
            networkUnitFullState.lastMoveDir = MyUtils.Load_ByteDir(byteArr, 10);
            ushort targetUniqueId = MyUtils.Load_ByteUShort(byteArr, 12);
            networkUnitFullState.target = GameHandler.GetITargetableWithUniqueId(targetUniqueId);
            return networkUnitFullState;
        }
    }
    /// <summary>
    /// Layout after the type byte: id 2 bytes, then position 4 bytes.
    /// </summary>
    public struct Network_UnitDeath : Network_UnitData {
        public ushort uniqueId;
        public Vector3 position;

        public Network_UnitDeath(Unit unit) {
            this.uniqueId = unit.uniqueId;
            this.position = unit.GetPosition();
        }
        public Network_UnitData_Type GetDataType() {
            return Network_UnitData_Type.Death;
        }
        public byte GetNetworkTypeByte() {
            return 50;
        }
        public bool DoSendAsReliable() {
            return true;
        }
        public byte[] Save() {
            List<byte> _byteList = new List<byte>() {
                (byte)GetDataType()
            };
            _byteList.AddRange(MyUtils.Save_ByteUShort(uniqueId));
            _byteList.AddRange(MyUtils.Save_BytePos(position));
            return _byteList.ToArray();
        }
        public static Network_UnitDeath Load(byte[] byteArr) {
            string loadString = System.Text.Encoding.UTF8.GetString(byteArr);
            string[] split = MyUtils.SplitString(loadString, ":");
            Network_UnitDeath networkUnitDeath;
            // The id is read at offset 0 and the position at 2, as Save wrote them after the type
            // byte.
            networkUnitDeath.uniqueId = MyUtils.Load_ByteUShort(byteArr, 0);
            networkUnitDeath.position = MyUtils.Load_BytePos(byteArr, 2);
            return networkUnitDeath;
        }
    }
    /// <summary>
    /// Layout after the type byte: id 2 bytes, the action byte, and then any extraData bytes.
    /// </summary>
    public struct Network_UnitSimpleAction : Network_UnitData {
        public ushort uniqueId;
        public Type type;
        public Multiplayer.Network_ExtraData extraData;
        /// <summary>
        /// Written as a single byte, so the order of members is part of the format.
        /// </summary>
        public enum Type {
            PlayerDamage,
            StunStart,
            StunOver,
            SpecialSkill_Minion_Anim,
            SpecialSkill_Minion_FireRock,
            SpecialSkill_Shielder_Anim,
            SpecialSkill_Arrow_Anim_1,
            SpecialSkill_Arrow_Anim_2,
            SpecialSkill_Arrow_Anim_3,
        }

        public Network_UnitSimpleAction(Unit unit, Type type, Multiplayer.Network_ExtraData extraData = null) {
            this.uniqueId = unit.uniqueId;
            this.type = type;
            this.extraData = extraData;
        }

        public Network_UnitData_Type GetDataType() {
            return Network_UnitData_Type.SimpleAction;
        }
        public byte GetNetworkTypeByte() {
            return 51;
        }
        public bool DoSendAsReliable() {
            return true;
        }
        public byte[] Save() {
            List<byte> _byteList = new List<byte>() {
                (byte)GetDataType()
            };
            _byteList.AddRange(MyUtils.Save_ByteUShort(uniqueId));
            _byteList.Add((byte)type);
            // extraData is optional. Without it the message ends after the action byte.
            if (extraData != null) {
                _byteList.AddRange(extraData.Save());
            }
            return _byteList.ToArray();
        }
        public static Network_UnitSimpleAction Load(byte[] byteArr) {
            Network_UnitSimpleAction networkUnitSimpleAction;
            networkUnitSimpleAction.uniqueId = MyUtils.Load_ByteUShort(byteArr, 0);
            networkUnitSimpleAction.type = (Type)byteArr[2];
            // Everything from offset 3 onward is handed to StoreByteArr_Static, which is where
            // Save put extraData once the type byte is removed.
            networkUnitSimpleAction.extraData = Multiplayer.Network_ExtraData.StoreByteArr_Static(byteArr, 3);
            return networkUnitSimpleAction;
        }
    }
    /// <summary>
    /// Layout after the type byte: unit id 2 bytes, then target id 2 bytes.
    /// </summary>
    public struct Network_UnitTarget : Network_UnitData {
        public ushort uniqueId;
        public ushort targetUniqueId;

        public Network_UnitTarget(Unit unit, ITargetable target) {
            this.uniqueId = unit.uniqueId;
            // A null target is sent as id 0.
            if (target == null) {
                this.targetUniqueId = 0;
            } else {
                this.targetUniqueId = target.GetUniqueId();
            }
        }

        public Network_UnitData_Type GetDataType() {
            return Network_UnitData_Type.Target;
        }
        public byte GetNetworkTypeByte() {
            return 52;
        }
        public bool DoSendAsReliable() {
            return true;
        }
        public byte[] Save() {
            List<byte> _byteList = new List<byte>() {
                (byte)GetDataType()
            };
            _byteList.AddRange(MyUtils.Save_ByteUShort(uniqueId));
            _byteList.AddRange(MyUtils.Save_ByteUShort(targetUniqueId));
            return _byteList.ToArray();
        }
        public static Network_UnitTarget Load(byte[] byteArr) {
            Network_UnitTarget networkUnitTarget;
            networkUnitTarget.uniqueId = MyUtils.Load_ByteUShort(byteArr, 0);
            networkUnitTarget.targetUniqueId = MyUtils.Load_ByteUShort(byteArr, 2);
            return networkUnitTarget;
        }
    }
    /// <summary>
    /// Layout after the type byte: id 2 bytes, then the destination as 4 bytes.
    /// </summary>
    public struct Network_UnitMoveTo : Network_UnitData {
        public ushort uniqueId;
        public Vector3 moveTo;

        public Network_UnitMoveTo(Unit unit, Vector3 moveTo) {
            this.uniqueId = unit.uniqueId;
            this.moveTo = moveTo;
        }

        public Network_UnitData_Type GetDataType() {
            return Network_UnitData_Type.MoveTo;
        }
        public byte GetNetworkTypeByte() {
            return 53;
        }
        public bool DoSendAsReliable() {
            return true;
        }
        public byte[] Save() {
            List<byte> _byteList = new List<byte>() {
                (byte)GetDataType()
            };
            _byteList.AddRange(MyUtils.Save_ByteUShort(uniqueId));
            _byteList.AddRange(MyUtils.Save_BytePos(moveTo));
            return _byteList.ToArray();
        }
        public static Network_UnitMoveTo Load(byte[] byteArr) {
            Network_UnitMoveTo networkUnitMoveTo;
            networkUnitMoveTo.uniqueId = MyUtils.Load_ByteUShort(byteArr, 0);
            networkUnitMoveTo.moveTo = MyUtils.Load_BytePos(byteArr, 2);
            return networkUnitMoveTo;
        }
    }
    /// <summary>
    /// Layout after the type byte: id 2 bytes, then the position as 4 bytes.
    /// </summary>
    public struct Network_UnitTeleportTo : Network_UnitData {
        public ushort uniqueId;
        public Vector3 position;

        public Network_UnitTeleportTo(Unit unit, Vector3 position) {
            this.uniqueId = unit.uniqueId;
            this.position = position;
        }

        public Network_UnitData_Type GetDataType() {
            return Network_UnitData_Type.TeleportTo;
        }
        public byte GetNetworkTypeByte() {
            return 54;
        }
        public bool DoSendAsReliable() {
            return true;
        }
        public byte[] Save() {
            List<byte> _byteList = new List<byte>() {
                (byte)GetDataType()
            };
            _byteList.AddRange(MyUtils.Save_ByteUShort(uniqueId));
            _byteList.AddRange(MyUtils.Save_BytePos(position));
            return _byteList.ToArray();
        }
        public static Network_UnitTeleportTo Load(byte[] byteArr) {
            Network_UnitTeleportTo networkUnitTeleportTo;
            networkUnitTeleportTo.uniqueId = MyUtils.Load_ByteUShort(byteArr, 0);
            networkUnitTeleportTo.position = MyUtils.Load_BytePos(byteArr, 2);
            return networkUnitTeleportTo;
        }
    }
    /// <summary>
    /// Layout after the type byte: id at 0 to 1, target id at 2 to 3, position at 4 to 7, which the
    /// offsets in Load follow.
    /// </summary>
    public struct Network_UnitTargetAttack : Network_UnitData {
        public ushort uniqueId;
        public ushort targetUniqueId;
        public Vector3 position;

        public Network_UnitTargetAttack(Unit unit, ITargetable target, Vector3 position) {
            this.uniqueId = unit.uniqueId;
            // A null target is sent as id 0, as in Network_UnitTarget.
            if (target == null) {
                this.targetUniqueId = 0;
            } else {
                this.targetUniqueId = target.GetUniqueId();
            }
            this.position = position;
        }

        public Network_UnitData_Type GetDataType() {
            return Network_UnitData_Type.TargetAttack;
        }
        public byte GetNetworkTypeByte() {
            return 55;
        }
        public bool DoSendAsReliable() {
            return true;
        }
        public byte[] Save() {
            List<byte> _byteList = new List<byte>() {
                (byte)GetDataType()
            };
            _byteList.AddRange(MyUtils.Save_ByteUShort(uniqueId));
            _byteList.AddRange(MyUtils.Save_ByteUShort(targetUniqueId));
            _byteList.AddRange(MyUtils.Save_BytePos(position));
            return _byteList.ToArray();
        }
        public static Network_UnitTargetAttack Load(byte[] byteArr) {
            Network_UnitTargetAttack networkUnitTargetAttack;
            networkUnitTargetAttack.uniqueId = MyUtils.Load_ByteUShort(byteArr, 0);
            networkUnitTargetAttack.targetUniqueId = MyUtils.Load_ByteUShort(byteArr, 2);
            networkUnitTargetAttack.position = MyUtils.Load_BytePos(byteArr, 4);
            return networkUnitTargetAttack;
        }
    }
}
