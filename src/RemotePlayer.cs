/*
 * Shows and drives another player's hero on this machine, steered only by network messages passed
 * to the SetNetwork methods. Update moves the body along the last received movementVector, checks
 * a raycast before each step, and switches between walk and idle animations and footstep sound.
 * Combo and attack messages start animations that block movement and set invulnerability. Named
 * animation triggers then apply each combo's effect at the right frame, and completion callbacks
 * return the body to idle. Init_Static must run before any Init, because MyAwake adds each
 * instance to the static list that GetInstanceWithUniqueId searches.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using myNameSpace;

public class RemotePlayer : MonoBehaviour, ITargetable, IFollowable, IArmyHolder {

    /// <summary>
    /// Holds every initialised instance, in Init order. It stays null until Init_Static runs.
    /// </summary>
    public static List<RemotePlayer> instanceList;

    /// <summary>
    /// Picks which child of the SwordSlash object PlayAttackAnim shows.
    /// </summary>
    enum AttackAnim {
        Normal,
        BigSlash,
        Whirlwind,
        Spike,
        Drain,
        Counter,
    }

    /// <summary>
    /// Normal runs movement in Update, Stunned only counts down, and Dead does nothing until
    /// RespawnPlayer.
    /// </summary>
    private enum State {
        Normal,
        Stunned,
        Dead,
    }

    public Transform pfPlayerGhost;

    /// <summary>
    /// Only SetNetworkPlayerFullState sets this; any non-zero value makes Update treat the player
    /// as moving.
    /// </summary>
    private Vector3 movementVector;
    /// <summary>
    /// Facing used for attacks and combos. It follows movementVector while moving, and attack and
    /// combo messages overwrite it.
    /// </summary>
    private Vector3 aimVector;
    /// <summary>
    /// Updated only on frames where the player moves, so idle animations and stuns face the last
    /// walked direction.
    /// </summary>
    private Vector3 lastMovementVector;
    /// <summary>
    /// Captured when a combo starts, so the later animation trigger fires along the aim at that
    /// moment even if aimVector changes in between.
    /// </summary>
    private Vector3 comboAimVector;

    private Transform swordSlash;

    
    private ITargetable targetEnemy;
    private ITargetable targetEnemyCombo;

    private int health;
    private int healthMax;
    private UnitSkeleton unitSkeleton;
    private UnitAnimation unitAnimation;
    private AudioSource soundFootsteps;
    /// <summary>
    /// Kept so OnDestroy can unsubscribe the very delegate instances that were added to the static
    /// GameHandler events.
    /// </summary>
    private MyUtils.DelVoid footstepsSoundPauseFunc;
    private MyUtils.DelVoid footstepsSoundResumeFunc;

    /// <summary>
    /// Seconds left during which Update suppresses movement. Combos set 999, which blocks movement
    /// until a full-state message overwrites it.
    /// </summary>
    private float attackBlockMoveTimer;

    private int dashCount;
    private float dashRechargeTimer;
    private TextMesh dashCountText;
    private int killsWithoutTakingDamage;

    private float comboCooldown;
    private int combosUsed;

    private bool isMoving;

    /// <summary>
    /// While positive, GetMoveSpeed returns a quarter of movementSpeed. Drone hits set it to 3
    /// seconds.
    /// </summary>
    private float slowedDownTimer;

    private float specialsCounterPassiveTimer;
    /// <summary>
    /// Seconds per specials counter tick, computed once in MyAwake.
    /// </summary>
    private float specialsCounterPassiveTimerMax;
    private int specialsCounter;
    private int specialsCounterMax;

    private int specialsBars;
    private int specialsBarsMax;
    private List<Unit> reinforcementsList;

    private float movementSpeed;
    private float dashRechargeTimerMax;

    private Vector3 respawnPosition;
    private bool dead;
    /// <summary>
    /// Absolute Time.time at which respawn is due. The respawn itself happens only through the
    /// network Respawn action.
    /// </summary>
    private float deadRespawnTimer;

    /// <summary>
    /// The two Damage overloads record the attacker here or in the object field below and null the
    /// other one. Drone hits leave both unchanged.
    /// </summary>
    private ITargetable lastDamagedByITargetable;
    private ITargetableObject lastDamagedByITargetableObject;

    private List<ITargetable> secondChanceTargetableList;
    private List<ITargetable> secondChanceFullTargetableList;

    private Object_Arrow secondChanceArrow;
    private Object_TurretProjectile secondChanceTurretProjectile;

    /// <summary>
    /// When true, HealthDamage and StunStart do nothing. Combos set it, combo animation completion
    /// clears it, and the tutorial forces it back on.
    /// </summary>
    public bool b_Invulnerable;

    private bool b_TriggerSecondChance;

    private GameState.PlayerInfo playerInfo;
    private GameState.ComboInfo comboInfo;
    private State state;
    private float stunnedTimer;
    /// <summary>
    /// Absolute time before which StunStart refuses a new stun.
    /// </summary>
    private float stunnedImmuneTimer;

    /// <summary>
    /// Matched by GetInstanceWithUniqueId when network messages are routed to a player.
    /// </summary>
    private ushort uniqueId;

    /// <summary>
    /// Count of units currently attacking this player. CanAddAttacker caps it at 8, and
    /// RespawnPlayer resets it.
    /// </summary>
    protected int attackerCount;


    


    /// <summary>
    /// Replaces the list, which drops all earlier registrations. It must run before the first Init.
    /// </summary>
    public static void Init_Static() {
        instanceList = new List<RemotePlayer>();
    }

    /// <summary>
    /// The spawner must call this before Unity calls Start, because Start uses the unitSkeleton
    /// that MyAwake assigns.
    /// </summary>
    public void Init(GameState.PlayerInfo playerInfo, GameState.ComboInfo comboInfo) {
        this.playerInfo = playerInfo;
        this.comboInfo = comboInfo;

        MyAwake();
    }

    private void MyAwake() {

        // Registers the instance before anything else, so lookups by id can find it even if later
        // setup throws.
        instanceList.Add(this);

        b_Invulnerable = false;
        b_TriggerSecondChance = true;
        combosUsed = 0;
        killsWithoutTakingDamage = 0;

        // The Setup calls must come first: health copies healthMax, and the specials timer below
        // divides by specialsCounterMax.
        SetupHealth();
        SetupMovementSpeed();
        SetupDashRecharge();
        SetupSpecialsCounterMax();
        SetupSpecialsBarsMax();
        
        health = healthMax;

        movementVector = new Vector3(0, 0, 0);
        lastMovementVector = movementVector;
        aimVector = new Vector3(0, 0, 0);
        attackBlockMoveTimer = 0f;

        // Each effect child hides the whole SwordSlash container after one loop, so a single play
        // of any effect ends the display.
        swordSlash = transform.Find("SwordSlash");
        swordSlash.Find("SwordSlash").GetComponent<SpriteAnimator>().onLoop = SwordSlashLoop;
        swordSlash.Find("Whirlwind").GetComponent<SpriteAnimator>().onLoop = SwordSlashLoop;
        swordSlash.Find("Spike").GetComponent<SpriteAnimator>().onLoop = SwordSlashLoop;
        swordSlash.Find("Drain").GetComponent<SpriteAnimator>().onLoop = SwordSlashLoop;
        swordSlash.Find("BigSlash").GetComponent<SpriteAnimator>().onLoop = SwordSlashLoop;
        swordSlash.Find("Counter").GetComponent<SpriteAnimator>().onLoop = SwordSlashLoop;
        // Stays hidden until PlayAttackAnim activates it.
        swordSlash.gameObject.SetActive(false);
        
        dashCountText = transform.Find("DashCount").GetComponent<TextMesh>();
        dashCountText.text = string.Empty;

        // The footstep sound is started, reparented so it follows the body, and paused at once.
        // After that, Update plays or pauses it with movement.
        soundFootsteps = Sound_Manager.PlaySound(Sound.Footsteps_Hero, GetPosition(), null);
        soundFootsteps.transform.parent = transform;
        soundFootsteps.transform.localPosition = Vector3.zero;
        soundFootsteps.pitch = playerInfo.GetMovementSpeed_FootstepSoundPitch();
        soundFootsteps.Pause();
        // Both closures share this flag. It records whether a global pause interrupted a playing
        // sound, so resume restarts only that sound.
        bool footstepsWasPlaying = false;
        // These delegates are added to static events and removed in OnDestroy; the null checks
        // guard against the sound or this component having been destroyed.
        GameHandler.footstepsSoundPauseFunc += footstepsSoundPauseFunc = delegate () {
            if (soundFootsteps == null || this == null) return;
            footstepsWasPlaying = soundFootsteps.isPlaying;
            if (footstepsWasPlaying) soundFootsteps.Pause();
        };
        GameHandler.footstepsSoundResumeFunc += footstepsSoundResumeFunc = delegate () {
            if (soundFootsteps == null || this == null) return;
            if (footstepsWasPlaying) {
                footstepsWasPlaying = false;
                soundFootsteps.Play();
            }
        };


        specialsBars = playerInfo.GetStartingCombo();
        // GetPassiveCombo is a float, so for example 10 / 4 gives 2.5. SetupSpecialsCounterMax
        // must run before this line, or specialsCounterMax is still zero and the time is infinite.
        specialsCounterPassiveTimerMax = playerInfo.GetPassiveCombo() / specialsCounterMax;

        // The stun indicator shows only between StunStart and StunOver.
        transform.Find("Stunned").gameObject.SetActive(false);

        
        reinforcementsList = new List<Unit>();

        transform.Find("Message").gameObject.SetActive(false);

        UnitSkeleton.Init_Static();
        unitSkeleton = transform.Find("Body").GetComponent<UnitSkeleton>();
        unitAnimation = transform.GetComponent<UnitAnimation>();
        // Routes animation events into OnAnimComplete, OnAnimTrigger and OnAnimPlayNew, which
        // drive the combo flow.
        unitAnimation.onAnimComplete = OnAnimComplete;
        unitAnimation.onAnimTrigger = OnAnimTrigger;
        unitAnimation.onAnimPlayNew = OnAnimPlayNew;
        transform.Find("Body").GetComponent<MeshRenderer>().material.mainTexture = playerInfo.GetSkeletonSpriteSheet();

        // The dash and specials counters stay hidden for remote players.
        transform.Find("DashCounter").gameObject.SetActive(false);
        transform.Find("SpecialsCounter").gameObject.SetActive(false);

        // Health is full at this point, so the bar ends up hidden (100% is above the 40%
        // threshold).
        UpdateHealthBar();
    }

    public void SetSkeletonSpriteSheet(Texture2D skeletonSpriteSheet) {
        transform.Find("Body").GetComponent<MeshRenderer>().material.mainTexture = skeletonSpriteSheet;
    }

    /// <summary>
    /// Linear search that returns the first match, so a duplicate id always resolves to the
    /// earlier-registered player. It returns null when nothing matches and throws if Init_Static
    /// never ran.
    /// </summary>
    public static RemotePlayer GetInstanceWithUniqueId(ushort uniqueId) {
        foreach (RemotePlayer remotePlayer in instanceList) {
            if (remotePlayer.GetUniqueId() == uniqueId) {
                return remotePlayer;
            }
        }
        return null;
    }

    public void SetUniqueId(ushort uniqueId) {
        this.uniqueId = uniqueId;
    }

    public ushort GetUniqueId() {
        return uniqueId;
    }

    /// <summary>
    /// Update calls Play again on the next moving frame, so this silence lasts only while the
    /// player stands still.
    /// </summary>
    public void StopSoundFootsteps() {
        soundFootsteps.Stop();
    }

    #region Events

    private void Event_Callback(Event_Trigger trigger, System.Object obj) {
    }

    #endregion

    // Use this for initialization
    void Start() {


        // Starts the body fully opaque white with a zero-alpha _Tint, which is the base that the
        // heal, damage and dash flashes fade back to.
        unitSkeleton.Init(new Sprite_Tiles(), 1f);
        transform.Find("Body").GetComponent<MeshRenderer>().material.color = new Color(1, 1, 1, 1);
        transform.Find("Body").GetComponent<MeshRenderer>().material.SetColor("_Tint", new Color(1, 1, 1, 0));
    }

    private void OnDestroy() {
        GameHandler.footstepsSoundPauseFunc -= footstepsSoundPauseFunc;
        GameHandler.footstepsSoundResumeFunc -= footstepsSoundResumeFunc;
    }

    // Update is called once per frame
    void Update() {
        // The slow countdown runs in every state, including while stunned or dead.
        HandleSlowedDownTimer();

        switch (state) {
            case State.Normal:
                // Movement comes entirely from the last network vector. A zero vector means
                // standing.
                isMoving = false;
                if (movementVector != Vector3.zero) {
                    isMoving = true;
                }
                
                
                if (isMoving) {
                    aimVector = movementVector;
                }

                
                // This check runs after aimVector is updated, so the aim still tracks input during
                // an attack block even though the body stays put.
                if (attackBlockMoveTimer > 0f) {
                    attackBlockMoveTimer -= Time.deltaTime;
                    isMoving = false;
                }
                

                
                if (isMoving) {
                    if (!soundFootsteps.isPlaying) soundFootsteps.Play();
                } else {
                    if (soundFootsteps.isPlaying) soundFootsteps.Pause();
                }

                if (isMoving) {
                    // GetMoveSpeed is non-zero here because isMoving is true. For example, speed
                    // 50 at 0.02 s per frame gives a 1-unit step, or 0.25 while slowed.
                    float moveSpeed = GetMoveSpeed() * Time.deltaTime;
                    // A blocked step skips the move but still plays the walk animation, so the
                    // player appears to walk in place against a wall.
                    if (CanMoveTowards(movementVector, moveSpeed)) {
                        transform.position += movementVector * moveSpeed;
                        PlayAnim(movementVector, UnitAnimType.Walk);
                    } else {
                        PlayAnim(movementVector, UnitAnimType.Walk);
                    }
                    lastMovementVector = movementVector;
                } else {
                    PlayAnim(lastMovementVector, UnitAnimType.Idle);
                }

                if (isMoving) {
                    // Dust spawns 5 units below the body and points opposite to the movement
                    // direction.
                    Dirt_Handler.SpawnInterval(GetPosition() + new Vector3(0, -5), -movementVector);
                }
                break;
            case State.Stunned:
                // Scaled time counts down from the 1.15 seconds that StunStart set.
                stunnedTimer -= Time.deltaTime;
                if (stunnedTimer <= 0f) {
                    StunOver();
                }
                break;
            case State.Dead:
                break;
        }
    }

    public void SetLastMovementVector(Vector3 vector) {
        lastMovementVector = vector;
    }

    /// <summary>
    /// Chains animations after each one finishes. In multiplayer it first resets combo playback
    /// from the 3x rate that OnAnimPlayNew applied.
    /// </summary>
    public void OnAnimComplete(UnitAnim unitAnim) {
        UnitAnimType unitAnimType = UnitAnimation.ConvertUnitAnimToUnitAnimType (unitAnim);
        if (Multiplayer.IsActive() && UnitSkeleton.IsComboAnim(unitAnimType)) unitAnimation.SetFrameRateMod_DontStack(1f);
        switch (unitAnimType) {
            // Sword and counter attacks return to idle without touching invulnerability.
            case UnitAnimType.Sword:
                PlayAnim(UnitAnimType.Idle);
                break;
            case UnitAnimType.Counter:
                PlayAnim(UnitAnimType.Idle);
                break;
            case UnitAnimType.ComboSpike:
            case UnitAnimType.ComboShield:
            case UnitAnimType.ComboEarthshatter:

            case UnitAnimType.ComboWhirlwind:

            case UnitAnimType.ComboHeal:
            case UnitAnimType.ComboRefresh:
            case UnitAnimType.ComboSuperSelf:
            case UnitAnimType.ComboBolt:
            case UnitAnimType.ComboBoostMinions:
                PlayAnim(UnitAnimType.Idle);
                b_Invulnerable = false;
                break;
            case UnitAnimType.ComboFlurry:
                unitAnimation.SetUseUnscaledTime(false);
                PlayAnim(UnitAnimType.Idle);
                b_Invulnerable = false;
                break;
            // Super slash runs Start, then Slide, then End, and each completion starts the next
            // animation.
            case UnitAnimType.ComboSuperSlashStart:

                PlayAnim(UnitAnimType.ComboSuperSlashSlide);

                break;
            // The slide goes on to the end, as the local player's does.
            case UnitAnimType.ComboSuperSlashSlide:
                PlayAnim(UnitAnimType.ComboSuperSlashEnd);
                break;
            // This undoes what the SuperSlash combo set: unscaled time, the Body layer 13, and
            // invulnerability.
            case UnitAnimType.ComboSuperSlashEnd:
                PlayAnim(UnitAnimType.Idle);
                unitAnimation.SetUseUnscaledTime(false);
                transform.Find("Body").gameObject.layer = 0;

                b_Invulnerable = false;

                break;
        }

        // Runs after the switch, so in the tutorial invulnerability is restored even when a combo
        // branch above just cleared it.
        if (GameState_Tutorial.active) b_Invulnerable = true;
    }

    /// <summary>
    /// If the super-self combo is active, animations run on unscaled time at double rate. The
    /// multiplayer check comes after it, so for combo animations its 3 is the last rate set.
    /// </summary>
    public void OnAnimPlayNew(int angle, UnitAnimType unitAnimType) {
        if (Combo_SuperSelf.IsActive()) {
            unitAnimation.SetUseUnscaledTime(true);
            unitAnimation.SetFrameRateMod_DontStack(2f);
        }
        

        if (Multiplayer.IsActive() && UnitSkeleton.IsComboAnim(unitAnimType)) unitAnimation.SetFrameRateMod_DontStack(3f);
    }
    
    /// <summary>
    /// Animations fire these names at specific frames, so each combo's effect lines up with its
    /// visual. Most branches also undo the unscaled time that ComboCompleted_Instance turned on.
    /// </summary>
    public void OnAnimTrigger(string trigger) {
        switch (trigger) {
            default:
                Debug.Log ("Unhandled animTrigger: " + trigger);
                break;
            case "SWORD_SLASH":
                break;
            case "COMBO_SPIKE":
                GameHandler.ShakeCamera(2f, 0.1f);
                swordSlash.gameObject.SetActive(true);
                PlayAttackAnim(AttackAnim.Spike, comboAimVector);
                unitAnimation.SetUseUnscaledTime(false);
                break;
            case "COMBO_SHIELD":
                // Spawns the shield 30 units ahead along the combo aim and rotates it to that aim.
                // The Shield effect value becomes the sprite's Y scale, while X stays 10.
                Transform shieldTransform = Instantiate(SpriteHolder.instance.t_pfCombo_Shield, GetPosition() + comboAimVector * 30f, Quaternion.identity);
                float aimAngle = Mathf.Atan2(comboAimVector.y, comboAimVector.x) * Mathf.Rad2Deg;
                shieldTransform.localEulerAngles = new Vector3(0, 0, aimAngle);
                shieldTransform.Find("Sprite").localScale = new Vector3(10, (float)comboInfo.GetEffect(Player.Combo.Shield));
                unitAnimation.SetUseUnscaledTime(false);
                break;
            case "COMBO_WHIRLWIND_DOWN":
                break;
            case "COMBO_WHIRLWIND_RIGHT":
                // Uses aimVector rather than comboAimVector, through the single-argument overload.
                PlayAttackAnim(AttackAnim.Whirlwind);
                break;
            case "COMBO_WHIRLWIND_UP":
                break;
            case "COMBO_WHIRLWIND_LEFT":
                unitAnimation.SetUseUnscaledTime(false);
                break;
            case "COMBO_HEAL":
                Sound_Manager.PlaySound(Sound.Combo_Healing, GetPosition());
                // The Healing effect value is cast to int and clamped at healthMax inside
                // HealthHeal.
                HealthHeal((int)comboInfo.GetEffect(Player.Combo.Healing));
                unitAnimation.SetUseUnscaledTime(false);
                break;
            case "COMBO_REFRESH":
                Sound_Manager.PlaySound(Sound.Combo_Healing, GetPosition());
                unitAnimation.SetUseUnscaledTime(false);
                break;
            case "COMBO_BOLT":
                Sound_Manager.PlaySound(Sound.Combo_Healing, GetPosition());
                unitAnimation.SetUseUnscaledTime(false);
                new Combo_Bolt(this, comboAimVector, comboInfo);
                break;
            case "COMBO_SUPERSELF":
                Sound_Manager.PlaySound(Sound.Combo_Healing, GetPosition());
                unitAnimation.SetUseUnscaledTime(false);
                break;
            case "COMBO_SUPERSLASH_START":

                break;
            case "COMBO_BOOSTMINIONS":
                // The Inspire stats are [range, seconds]. The circle grows to the full diameter,
                // so range 40 gives maxSize 80. Only Friendly units inside range get the fire
                // effect and the boost.
                Effect_BoostMinionsCircle bmc = Instantiate(SpriteHolder.instance.t_pfEffect_BoostMinionsCircle, GetPosition(), Quaternion.identity).GetComponent<Effect_BoostMinionsCircle>();
                unitAnimation.SetUseUnscaledTime(false);
                float[] inspireStats = (float[])comboInfo.GetEffect(Player.Combo.Inspire);
                float range = inspireStats[0], time = inspireStats[1];
                bmc.maxSize = range * 2f;
                foreach (var target in Unit.GetUnitsInsideAoeArea(GetPosition(), range, false)) {
                    if (target is Friendly) {
                        Friendly friendly = (Friendly)target;
                        Transform fire = Instantiate(SpriteHolder.instance.t_pfEffect_BoostMinionsFire);
                        fire.parent = friendly.GetTransform();
                        fire.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                        fire.localPosition = Vector3.zero;
                        fire.GetComponent<Effect_BoostMinionsFire>().SetTimer(time);

                        friendly.BoostMinion(time);
                    }
                }
                unitAnimation.SetUseUnscaledTime(false);
                break;
            case "COMBO_EARTHSHATTER":
                Sound_Manager.PlaySound(Sound.Combo_Earthshatter, GetPosition());
                unitAnimation.SetUseUnscaledTime(false);
                Instantiate(SpriteHolder.instance.t_pfEffect_Earthshatter, GetPosition(), Quaternion.identity);
                // The Earthshatter stats are [range, building damage]. Enemies and heroes in range
                // are stunned, and only buildings take damage, with the building field of a
                // Damage_Info whose other values are all 1.
                float[] earthshatterStats = (float[])comboInfo.GetEffect(Player.Combo.Earthshatter);
                float expRange = earthshatterStats[0];
                int earthshatter_BuildingDamage = (int)earthshatterStats[1];
                GameHandler.ShakeCamera(10f, 0.2f);
                Damage_Info Earthshatter_DamageInfo = new Damage_Info(1, 1, 1, 1, 1, 1);
                Earthshatter_DamageInfo.building = earthshatter_BuildingDamage;
                foreach (var target in Unit.GetUnitsInsideAoeArea(GetPosition(), expRange, true)) {
                    if (target is Enemy) {
                        var enemy = (Enemy)target;
                        enemy.GetStunned();
                    }
                }
                foreach (var target in Hero.GetHeroesInsideAoeArea(GetPosition(), expRange, true)) {
                    target.GetStunned();
                }
                foreach (var target in Building.GetTargetsInsideAoeArea_Alive(GetPosition(), expRange, true)) {
                    if (target is Building) {
                        var building = (Building)target;
                        building.Damage(this, Earthshatter_DamageInfo);
                    }
                }
                break;
        }

    }

    /// <summary>
    /// Returns true in every state, including Dead.
    /// </summary>
    public bool CanBeTargeted() {
        return true;
    }

    /// <summary>
    /// Returns true as soon as one enemy is strictly closer than distance. An empty enemy list
    /// gives false.
    /// </summary>
    private bool AnyEnemyAround(float distance) {
        foreach (Unit u in Unit.enemyList) {
            if (Vector3.Distance(GetPosition(), u.GetPosition()) < distance) {
                return true;
            }
        }
        return false;
    }

    private bool IsSlowedDown() {
        return slowedDownTimer > 0f;
    }

    /// <summary>
    /// The timer decreases only while positive, so it can end slightly below zero, which
    /// IsSlowedDown still reads as not slowed.
    /// </summary>
    private void HandleSlowedDownTimer() {
        if (slowedDownTimer > 0f) slowedDownTimer -= Time.deltaTime;
    }

    /// <summary>
    /// Casts from the current position for exactly the step length. Any collider on the
    /// path-blocker layers stops the step.
    /// </summary>
    private bool CanMoveTowards(Vector3 dir, float distance) {
        return TestRaycast(dir, distance).collider == null;
    }

    private RaycastHit2D TestRaycast(Vector3 dir, float distance) {
        return TestRaycast(GetPosition(), dir, distance);
    }

    private RaycastHit2D TestRaycast(Vector3 from, Vector3 dir, float distance) {
        return Physics2D.Raycast(from, dir, distance, GameHandler.layerMaskPathBlockers);
    }

    #region Setups

    /// <summary>
    /// The Setup methods only copy values from playerInfo. MyAwake and RefreshPlayerInfoUpgrades
    /// both reuse them.
    /// </summary>
    private void SetupHealth() {
        healthMax = playerInfo.GetHealth();
    }

    private void SetupMovementSpeed() {
        movementSpeed = playerInfo.GetMovementSpeed();
    }

    private void SetupDashRecharge() {
        dashRechargeTimerMax = playerInfo.GetDashRecharge();
    }

    private void SetupSpecialsCounterMax() {
        specialsCounterMax = playerInfo.GetSpecialsCounterMax();
    }

    private void SetupSpecialsBarsMax() {
        specialsBarsMax = playerInfo.GetSpecialsBarsMax();
    }

    #endregion

    #region Combo

    public void ComboCompleted(Player.Combo? combo) {
        ComboCompleted_Instance(combo);
    }

    /// <summary>
    /// Every call sets a 0.2 s cooldown from now. A null combo does nothing else. Every non-null
    /// combo makes the player invulnerable, plays its animation toward aimVector on unscaled time,
    /// and blocks movement with the 999 timer.
    /// </summary>
    private void ComboCompleted_Instance(Player.Combo? combo) {
        comboCooldown = Time.time + 0.2f;
        if (combo != null) {
            b_Invulnerable = true;
            switch ((Player.Combo)combo) {
                case Player.Combo.Whirlwind:
                    PlayAnim(aimVector, UnitAnimType.ComboWhirlwind);
                    comboAimVector = aimVector;
                    unitAnimation.SetUseUnscaledTime(true);
                    attackBlockMoveTimer = 999f;
                    break;
                case Player.Combo.Earthshatter:
                    PlayAnim(aimVector, UnitAnimType.ComboEarthshatter);
                    unitAnimation.SetUseUnscaledTime(true);
                    attackBlockMoveTimer = 999f;
                    break;
                case Player.Combo.Flurry:
                    PlayAnim(aimVector, UnitAnimType.ComboFlurry);
                    unitAnimation.SetUseUnscaledTime(true);
                    attackBlockMoveTimer = 999f;
                    break;
                case Player.Combo.Spike:
                    PlayAnim(aimVector, UnitAnimType.ComboSpike);
                    comboAimVector = aimVector; // which direction not taken after first comboAdd(), but after pressing combo.
                    unitAnimation.SetUseUnscaledTime(true);
                    attackBlockMoveTimer = 999f;
                    break;
                case Player.Combo.Shield:
                    PlayAnim(aimVector, UnitAnimType.ComboShield);
                    comboAimVector = aimVector;
                    unitAnimation.SetUseUnscaledTime(true);
                    attackBlockMoveTimer = 999f;
                    break;
                case Player.Combo.Healing:
                    PlayAnim(aimVector, UnitAnimType.ComboHeal);
                    unitAnimation.SetUseUnscaledTime(true);
                    attackBlockMoveTimer = 999f;
                    break;
                case Player.Combo.Refresh:
                    PlayAnim(aimVector, UnitAnimType.ComboRefresh);
                    unitAnimation.SetUseUnscaledTime(true);
                    attackBlockMoveTimer = 999f;
                    break;
                case Player.Combo.Bolt:
                    PlayAnim(aimVector, UnitAnimType.ComboBolt);
                    comboAimVector = aimVector; // which direction not taken after first comboAdd(), but after pressing combo.
                    unitAnimation.SetUseUnscaledTime(true);
                    attackBlockMoveTimer = 999f;
                    break;
                case Player.Combo.SuperSelf:
                    PlayAnim(aimVector, UnitAnimType.ComboSuperSelf);
                    unitAnimation.SetUseUnscaledTime(true);
                    attackBlockMoveTimer = 999f;
                    break;
                case Player.Combo.Inspire:
                    PlayAnim(aimVector, UnitAnimType.ComboBoostMinions);
                    unitAnimation.SetUseUnscaledTime(true);
                    attackBlockMoveTimer = 999f;
                    break;
                // Fires the global footstep pause, which also reaches this player's own closure.
                // It puts Body on layer 13 until ComboSuperSlashEnd restores 0, and schedules the
                // sword-draw sound 2 seconds later.
                case Player.Combo.SuperSlash:
                    GameHandler.FootstepsSoundPause();
                    PlayAnim(UnitAnimType.ComboSuperSlashStart);
                    unitAnimation.SetUseUnscaledTime(true);
                    attackBlockMoveTimer = 999f;
                    transform.Find("DashCounter").gameObject.SetActive(false);
                    transform.Find("SpecialsCounter").gameObject.SetActive(false);
                    transform.Find("Body").gameObject.layer = 13;
                    GameHandler.EffectsCamera_Enable(2.5f, 0.7f);

                    FunctionTimer.NewTimer(delegate () {
                        Sound_Manager.PlaySound(Sound.Sword_Draw, GetPosition());
                    }, 2f, true);

                    new Combo_SuperSlash(comboInfo);
                    break;
            }
        }
    }

    /// <summary>
    /// Only MyAwake sets this value in this class, so it returns the starting combo count.
    /// </summary>
    public int GetSpecialsBars() {
        return specialsBars;
    }

    #endregion

    #region Stunned
    /// <summary>
    /// Ignored while already stunned or dead. StunStart applies its own immunity and
    /// invulnerability gate.
    /// </summary>
    public void GetStunned() {
        if (state != State.Stunned && state != State.Dead) StunStart();
    }

    /// <summary>
    /// Example: a stun at time 10 ends around 11.15, and a new stun is refused until 12.3. The
    /// network StunStart reaches here without the state check in GetStunned.
    /// </summary>
    private void StunStart() {
        if (Time.time >= stunnedImmuneTimer && !b_Invulnerable) {
            stunnedImmuneTimer = Time.time + 2.3f;
            state = State.Stunned;
            stunnedTimer = 1.15f;
            transform.Find("Stunned").gameObject.SetActive(true);
            PlayAnim(lastMovementVector, UnitAnimType.Idle);
            isMoving = false;
        }
    }

    private void StunOver() {
        state = State.Normal;
        transform.Find("Stunned").gameObject.SetActive(false);
    }
    #endregion

    /// <summary>
    /// Re-reads the maxima, speed and footstep pitch only. Current health and the passive specials
    /// timer keep their old values.
    /// </summary>
    public void RefreshPlayerInfoUpgrades() {
        SetupHealth();
        SetupMovementSpeed();
        SetupDashRecharge();
        SetupSpecialsCounterMax();
        SetupSpecialsBarsMax();

        soundFootsteps.pitch = playerInfo.GetMovementSpeed_FootstepSoundPitch();
    }

    private void PlayAnim(UnitAnimType unitAnimType) {
        unitAnimation.PlayAnim(unitAnimType);
    }
    /// <summary>
    /// The directional form lets UnitAnimation pick the facing variant from the vector, while the
    /// form above plays the type as it is.
    /// </summary>
    public void PlayAnim(Vector3 movementVector, UnitAnimType unitAnimType) {
        unitAnimation.MovementDir(movementVector, unitAnimType);
    }
    private void PlayAnimForced(Vector3 movementVector, UnitAnimType unitAnimType) {
        unitAnimation.MovementDirForced(movementVector, unitAnimType);
    }




    #region Attack Animations
    private void PlayAttackAnim(AttackAnim attackAnim) {
        PlayAttackAnim(attackAnim, aimVector);
    }
    /// <summary>
    /// Hides all six effect children, rotates the container to the aim angle, then shows and
    /// restarts one child. Aim (0,1) gives 90°; a zero vector gives Atan2(0,0) = 0, so the effect
    /// faces right.
    /// </summary>
    private void PlayAttackAnim(AttackAnim attackAnim, Vector3 aimVector) {
        swordSlash.gameObject.SetActive(true);
        swordSlash.Find("SwordSlash").gameObject.SetActive(false);
        swordSlash.Find("Spike").gameObject.SetActive(false);
        swordSlash.Find("Whirlwind").gameObject.SetActive(false);
        swordSlash.Find("Drain").gameObject.SetActive(false);
        swordSlash.Find("BigSlash").gameObject.SetActive(false);
        swordSlash.Find("Counter").gameObject.SetActive(false);
        float angle = Mathf.Atan2(aimVector.y, aimVector.x) * Mathf.Rad2Deg;
        swordSlash.localEulerAngles = new Vector3(0, 0, angle);
        switch (attackAnim) {
            case AttackAnim.Normal:
                swordSlash.Find("SwordSlash").gameObject.SetActive(true);
                swordSlash.Find("SwordSlash").GetComponent<SpriteAnimator>().PlayStart();
                break;
            case AttackAnim.Whirlwind:
                swordSlash.Find("Whirlwind").gameObject.SetActive(true);
                swordSlash.Find("Whirlwind").GetComponent<SpriteAnimator>().PlayStart();
                break;
            case AttackAnim.Spike:
                swordSlash.Find("Spike").gameObject.SetActive(true);
                swordSlash.Find("Spike").GetComponent<SpriteAnimator>().PlayStart();
                break;
            case AttackAnim.Drain:
                swordSlash.Find("Drain").gameObject.SetActive(true);
                swordSlash.Find("Drain").GetComponent<SpriteAnimator>().PlayStart();
                swordSlash.Find("Drain").GetComponent<SpriteRenderer>().color = new Color(0, 1, 0, 1);
                break;
            case AttackAnim.BigSlash:
                swordSlash.Find("BigSlash").gameObject.SetActive(true);
                swordSlash.Find("BigSlash").GetComponent<SpriteAnimator>().PlayStart();
                swordSlash.Find("BigSlash").GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1);
                break;
            case AttackAnim.Counter:
                swordSlash.Find("Counter").gameObject.SetActive(true);
                swordSlash.Find("Counter").GetComponent<SpriteAnimator>().PlayStart();
                break;
        }
    }
    #endregion

    /// <summary>
    /// X and Y both play the sword swing. The slash is mirrored with a negative Y scale and
    /// opposite tilt so it matches whichever swing the skeleton is on. A does nothing, and B plays
    /// the counter.
    /// </summary>
    private void ComboAdd(Player.GamepadButton gamepadButton) {
        switch (gamepadButton) {
            case Player.GamepadButton.X:
            case Player.GamepadButton.Y:
                PlayAnim(aimVector, UnitAnimType.Sword);
                PlayAttackAnim(AttackAnim.Normal);
                if (unitSkeleton.IsSwordAttackFirst()) {
                    swordSlash.Find("SwordSlash").localEulerAngles = new Vector3(0, 0, -20);
                    swordSlash.Find("SwordSlash").localScale = new Vector3(10, 9, 1);
                } else {
                    swordSlash.Find("SwordSlash").localEulerAngles = new Vector3(0, 0, 20);
                    swordSlash.Find("SwordSlash").localScale = new Vector3(10, -9, 1);
                }
                break;
            case Player.GamepadButton.A:
                break;
            case Player.GamepadButton.B:
                PlayAnim(aimVector, UnitAnimType.Counter);
                PlayAttackAnim(AttackAnim.Counter, aimVector);
                break;
        }
    }

    #region Health

    public void HealthHeal(int amt) {
        HealthHeal(amt, true);
    }

    /// <summary>
    /// Health is clamped to healthMax. The flash starts green and raises red and blue by 2 per
    /// second until white, about 0.5 s, then returns true to end the updater.
    /// </summary>
    public void HealthHeal(int amt, bool flash) {
        health += amt;
        if (health > healthMax) health = healthMax;
        UpdateHealthBar();
        if (flash) {
            float otherColor = 0f;
            Color color = new Color(0f, 1f, 0f);
            Material mat = transform.Find("Body").GetComponent<MeshRenderer>().material;
            FunctionUpdater.NewFunc(delegate () {
                otherColor += 2f * Time.deltaTime;

                color.r = otherColor;
                color.b = otherColor;

                mat.color = color;

                return otherColor >= 1f;
            }, "HealthHealFlash", true);
        }
    }

    /// <summary>
    /// Does nothing while dead or invulnerable. Even an amount of zero plays the hit sound, resets
    /// the kill streak and runs the red flash. Health is clamped at 0 before the death check.
    /// </summary>
    private void HealthDamage(int amt) {
        if (dead || b_Invulnerable) return;
        health -= amt;
        killsWithoutTakingDamage = 0;
        
        Sound_Manager.PlaySound(Sound.Player_Hit, GetPosition());
        if (health < 0) health = 0;
        UpdateHealthBar();
        if (health <= 0) {
            PlayerDead();
        } else {
            float otherColor = 0f;
            Color color = new Color(1f, 0f, 0f);
            Material mat = transform.Find("Body").GetComponent<MeshRenderer>().material;
            FunctionUpdater.NewFunc(delegate () {
                otherColor += 2f * Time.deltaTime;

                color.g = otherColor;
                color.b = otherColor;

                mat.color = color;

                return otherColor >= 1f;
            }, "PlayerDamageColor", true);
        }
    }

    /// <summary>
    /// Stops the red flash so it cannot overwrite the transparent death colour set at the end.
    /// Respawn time is 30 s, or 15 s in multiplayer defense, where the death is also reported.
    /// </summary>
    private void PlayerDead() {
        health = 0;
        Material mat = transform.Find("Body").GetComponent<MeshRenderer>().material;
        FunctionUpdater.StopAllFunc("PlayerDamageColor");
        Debug.Log("Player Dead!");
        UpdateHealthBar();
        dead = true;
        float timeToRespawn = 30f;
        if (GameState.IsGameMode_Multiplayer_Defense()) {
            timeToRespawn = 15f;
            GameHandlerLogic_Multiplayer_Defense.AddPlayerDeath_Two(this);
        }
        deadRespawnTimer = Time.time + timeToRespawn;
        // Ends any stun first so the stun indicator is hidden before the state becomes Dead.
        if (state == State.Stunned) StunOver();
        state = State.Dead;
        mat.color = new Color(1f, 1f, 1f, 0.2f);
    }

    /// <summary>
    /// Reached only through the network Respawn action. It restores full health, opacity and the
    /// Normal state, and clears the attacker count.
    /// </summary>
    private void RespawnPlayer() {
        dead = false;

        b_TriggerSecondChance = true;

        attackerCount = 0;
        health = healthMax;
        transform.position = respawnPosition;
        UpdateHealthBar();
        state = State.Normal;
        Material mat = transform.Find("Body").GetComponent<MeshRenderer>().material;
        mat.color = new Color(1f, 1f, 1f, 1f);
    }
    #endregion



    #region Army soldiers
    
    public Army GetArmy() {
        return playerInfo.army;
    }

    public int GetSoldierAmountMax() {
        return playerInfo.GetSoldierAmountMax();
    }
    #endregion


    /// <summary>
    /// Moves green and blue between 1 and 0 at 3 per unscaled second, about a third of a second
    /// each way. It always returns false, so it runs until stopped by its name.
    /// </summary>
    private void SetupHealthBarFlashing() {
        SpriteRenderer healthBarSpriteRenderer = transform.Find("HealthBar").Find("Bar").Find("Bar").GetComponent<SpriteRenderer>();
        Color color = new Color(1f, 1f, 1f, 1f);
        float colorValue = 1f;
        int state = 0;
        FunctionUpdater.NewFunc(delegate () {
            if (state == 0) {
                colorValue -= 3f * Time.unscaledDeltaTime;
                color.g = colorValue;
                color.b = colorValue;
                healthBarSpriteRenderer.color = color;
                if (colorValue <= 0f) {
                    colorValue = 0f;
                    state = 1;
                }
            } else {
                colorValue += 3f * Time.unscaledDeltaTime;
                color.g = colorValue;
                color.b = colorValue;
                healthBarSpriteRenderer.color = color;
                if (colorValue >= 1f) {
                    colorValue = 1f;
                    state = 0;
                }
            }
            return false;
        }, "PlayerHealthBarFlashing");
    }

    /// <summary>
    /// Example: 30 of 100 gives 0.3, which shows the bar scaled to 0.3 width. 50 of 100 gives 0.5,
    /// which hides it.
    /// </summary>
    private void UpdateHealthBar() {
        float healthPercent = (health * 1f) / (healthMax);
        if (healthPercent > 0.4f) { // over 40% not showing bar
            transform.Find("HealthBar").gameObject.SetActive(false);
        } else {
            transform.Find("HealthBar").gameObject.SetActive(true);
            transform.Find("HealthBar").Find("Bar").localScale = new Vector3(healthPercent, 1f);
        }
    }

    /// <summary>
    /// Leaves a ghost at the start point that destroys itself after one loop of its dash sprite,
    /// then jumps straight to the target with no collision test. A white tint starts at alpha 0.8
    /// and fades at 4 per unscaled second, about 0.2 s.
    /// </summary>
    private void Dash(Vector3 from, Vector3 to) {
        Sound_Manager.PlaySound(Sound.Dash, GetPosition());
        Vector3 damageDir = (to - from).normalized;

        Transform ghost = Instantiate(pfPlayerGhost);
        ghost.position = from;
        float angle = Mathf.Atan2(damageDir.y, damageDir.x) * Mathf.Rad2Deg;
        ghost.Find("Dash").localEulerAngles = new Vector3(0, 0, angle);
        Material ghostMat = ghost.Find("Player").GetComponent<MeshRenderer>().material;
        ghost.Find("Dash").Find("Sprite").GetComponent<SpriteAnimator>().onLoop = delegate () {
            Destroy(ghost.gameObject);
        };

        transform.position = to;

        float flashAlpha = 0.8f;
        Color flashColor = new Color(1f, 1f, 1f, flashAlpha);
        Material mat = transform.Find("Body").GetComponent<MeshRenderer>().material;
        FunctionUpdater.NewFunc(delegate () {
            flashAlpha -= 4f * Time.unscaledDeltaTime;
            flashColor.a = flashAlpha;
            mat.SetColor("_Tint", flashColor);
            return flashAlpha <= 0f;
        }, "DashFlash", true);
    }

    #region SwordSlashLoop
    private void SwordSlashLoop() {
        swordSlash.gameObject.SetActive(false);
    }
    #endregion

    #region HealthButtons
    /// <summary>
    /// Returns null, so callers must handle a missing list.
    /// </summary>
    public List<Player.GamepadButton> GetHealthButtonList() {
        return null;
    }
    #endregion

    #region Player: IDamageable Interface
    /// <summary>
    /// Logs an error and returns false without changing health.
    /// </summary>
    public bool Damage (Player.GamepadButton gamepadButton, ITargetable attacker) {
        Debug.LogError("PLAYER DAMAGED BY PLAYER!");
        return false;
    }

    public void DamagePlayerCombo(Player.Combo combo) {
        Debug.LogError("PLAYER DAMAGED BY PLAYER! PLAYERCOMBO");
    }
    #endregion

    #region Targetable interface

    /// <summary>
    /// Passes zero to HealthDamage, so the hit sound, flash and streak reset happen but health
    /// drops only through SetNetworkPlayerDamage. It pushes the player 0.5 units away from the
    /// attacker.
    /// </summary>
    public void Damage(ITargetable attacker, Damage_Info damageInfo) {
        lastDamagedByITargetable = attacker;
        lastDamagedByITargetableObject = null;
        HealthDamage(0);
        Knockback(attacker.GetPosition(), 0.5f);
        Blood_Handler.SpawnBlood(GetPosition(), GetPosition() - attacker.GetPosition());
    }

    /// <summary>
    /// Arrows, turret projectiles and bolts push the player 2 units away. Drones also zero the dash
    /// count and slow for 3 seconds. Any other object type has no effect.
    /// </summary>
    public void Damage(ITargetableObject attackerObject, Damage_Info damageInfo) {
        if (attackerObject is Object_Arrow || attackerObject is Object_TurretProjectile || attackerObject is Object_Bolt) {
            lastDamagedByITargetable = null;
            lastDamagedByITargetableObject = attackerObject;
            HealthDamage(0);
            Knockback(attackerObject.GetPosition(), 2f);
            Blood_Handler.SpawnBlood(GetPosition(), GetPosition() - attackerObject.GetPosition());
        }
        if (attackerObject is Object_Guided_Drone) {
            dashCount = 0;
            slowedDownTimer = 3f;
            HealthDamage(0);
            Knockback(attackerObject.GetPosition(), 2f);
            Blood_Handler.SpawnBlood(GetPosition(), GetPosition() - attackerObject.GetPosition());
        }
    }

    public void ShowHighlightHealthButtons() {
        
    }

    public void HideHighlightHealthButtons() {
        
    }

    public bool IsEnemy() {
        return false;
    }

    public Vector3 GetPosition() {
        return transform.position;
    }

    public void TeleportTo(Vector3 pos) {
        transform.position = pos;
    }

    public bool IsPlayer() {
        return true;
    }

    public bool IsNeutral() {
        return false;
    }

    public bool IsDead() {
        return dead;
    }
    
    /// <summary>
    /// Pushes the player along the line from the source. When a blocker lies in the way, the move
    /// stops 1 unit before the hit point. A source at the player's own position gives a zero
    /// direction and no move.
    /// </summary>
    public void Knockback(Vector3 from, float distance) {
        Vector3 dir = (transform.position - from).normalized;
        RaycastHit2D raycastHit = TestRaycast(dir, distance);
        if (raycastHit.collider != null) {
            distance = raycastHit.distance - 1f;
        }
        transform.position += dir * distance;
    }

    public float GetSize() {
        return 0f;
    }
    #endregion

    #region Attacker
    public virtual void AddAttacker() {
        attackerCount++;
    }

    public virtual void RemAttacker() {
        attackerCount--;
    }

    /// <summary>
    /// Allows at most 8 units to attack at once.
    /// </summary>
    public virtual bool CanAddAttacker() {
        return attackerCount < 8;
    }

    /// <summary>
    /// Returns zero while standing or blocked. While slowed it returns a quarter of movementSpeed.
    /// </summary>
    public float GetMoveSpeed() {
        if (!isMoving) return 0f; // not moving, no movespeed!

        if (IsSlowedDown()) {
            return movementSpeed * 0.25f;
        } else {
            return movementSpeed;
        }
    }

    public Vector3 GetMoveVector() {
        return isMoving ? lastMovementVector : Vector3.zero;
    }

    #endregion

    public Transform GetTransform() {
        return transform;
    }

    #region Set NetworkPlayerActions
    /// <summary>
    /// Snaps position only when the player has drifted more than 5 units, so small differences are
    /// left to local movement. Overwriting the block timer is what ends a combo's 999 block.
    /// </summary>
    public void SetNetworkPlayerFullState(Player.Network_PlayerFullState networkPlayerFullState) {
        if (Vector3.Distance(networkPlayerFullState.position, GetPosition()) > 5f) TeleportTo(networkPlayerFullState.position);
        movementVector = networkPlayerFullState.movementVector;
        attackBlockMoveTimer = networkPlayerFullState.attackBlockMoveTimer;
    }

    public void SetNetworkPlayerDash(Player.Network_PlayerDash networkPlayerDash) {
        Dash(networkPlayerDash.from, networkPlayerDash.to);
    }

    public void SetNetworkPlayerAttack(Player.Network_PlayerAttack networkPlayerAttack) {
        aimVector = networkPlayerAttack.aimVector; 
        TeleportTo(networkPlayerAttack.position);
        ComboAdd(networkPlayerAttack.gamepadButton);
    }

    /// <summary>
    /// The aim is computed before the teleport, so it points from the old position toward the
    /// target. A null target keeps the previous aim.
    /// </summary>
    public void SetNetworkPlayerAttackTarget(Player.Network_PlayerAttackTarget networkPlayerAttackTarget) {
        targetEnemy = networkPlayerAttackTarget.target;
        if (targetEnemy != null) {
            aimVector = (targetEnemy.GetPosition() - transform.position);
            aimVector.Normalize();
        }
        TeleportTo(networkPlayerAttackTarget.position);
        ComboAdd(networkPlayerAttackTarget.gamepadButton);
    }

    /// <summary>
    /// The aim must be set before ComboCompleted, because every combo branch reads aimVector.
    /// </summary>
    public void SetNetworkPlayerCombo(Player.Network_PlayerCombo networkPlayerCombo) {
        aimVector = networkPlayerCombo.aimVector;
            TeleportTo(networkPlayerCombo.position);
        ComboCompleted(networkPlayerCombo.combo);
    }

    /// <summary>
    /// This is the only path in which a non-zero amount reaches HealthDamage.
    /// </summary>
    public void SetNetworkPlayerDamage(Player.Network_PlayerDamage networkPlayerDamage) {
        HealthDamage(networkPlayerDamage.damageAmount);
    }

    /// <summary>
    /// Any other action type is ignored.
    /// </summary>
    public void SetNetworkPlayerSimpleAction(Player.Network_PlayerSimpleAction networkPlayerSimpleAction) {
        switch (networkPlayerSimpleAction.type) {
            case Player.Network_PlayerSimpleAction.Type.Respawn:    RespawnPlayer();    break;
            case Player.Network_PlayerSimpleAction.Type.StunStart:  StunStart();        break;
            case Player.Network_PlayerSimpleAction.Type.StunOver:   StunOver();         break;
        }
    }
    #endregion

}
