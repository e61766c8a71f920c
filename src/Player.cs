/*
 * Each frame Update first feeds the specials counter from a passive timer in every state, then a
 * three-state machine (Normal, Stunned, Dead) decides what else runs. In Normal the position goes
 * to the other side every frame. Unless a combo is playing, input then passes through
 * ButtonPressed to strikes, counters or combo entry. A combo holds control through comboActive and
 * a long move block until OnAnimComplete clears both. Damage, stun, death and respawn switch the
 * state and each sends a message built by the nested Network_PlayerData structs, whose first byte
 * names the message.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The local player's hero. It walks with the movement keys; X and Y strike the aimed enemy unit
/// or hero on its button sequence, B counters, and the combo button followed by a known combo's
/// buttons spends specials bars on it. As RemotePlayer shows, a combo plays its animation and the
/// animation's triggers apply the effects; the player can't be hurt until it ends. Hits fill the
/// specials counter, a full counter gives a bar. It takes damage from units, heroes and
/// projectiles, gets knocked back and stunned, dies and respawns after a while.
/// </summary>
public class Player : MonoBehaviour, ITargetable, IFollowable {

    public enum GamepadButton {
        X,
        Y,
        A,
        B,
        All,
    }

    public enum Combo {
        Spike,
        Whirlwind,
        Healing,
        Shield,
        Flurry,
        Inspire,
        Earthshatter,
        Refresh,
        Bolt,
        SuperSlash,
        SuperSelf,
    }

    private enum State {
        Normal,
        Stunned,
        Dead,
    }

    /// <summary>
    /// ATTACK_REACH and ATTACK_FOV bound a normal strike's cone; Flurry reuses the same cone with
    /// half the reach.
    /// </summary>
    private const float ATTACK_REACH = 60f;
    private const float ATTACK_FOV = 90f;
    private const float LUNGE_DISTANCE = 10f;
    /// <summary>
    /// Seconds that a strike or a counter keeps the player from walking.
    /// </summary>
    private const float ATTACK_BLOCK_MOVE_TIME = .25f;
    /// <summary>
    /// Combo entry gives up once this many buttons have been entered without matching a known
    /// combo.
    /// </summary>
    private const int COMBO_LENGTH = 4;

    /// <summary>
    /// Set in Awake, so it points at the Player that woke last.
    /// </summary>
    public static Player instance;

    private GameState.PlayerInfo playerInfo;
    private GameState.ComboInfo comboInfo;
    private UnitAnimation unitAnimation;
    private State state;
    /// <summary>
    /// Kept alongside state: PlayerDead sets it and Respawn clears it, and damage, targeting and
    /// healing over time all read it.
    /// </summary>
    private bool dead;
    private int health;
    private int healthMax;
    private float movementSpeed;
    private bool isMoving;
    /// <summary>
    /// Facing used for swings, counters and combos; it follows the movement keys and turns toward
    /// whatever gets struck or countered.
    /// </summary>
    private Vector3 aimVector;
    /// <summary>
    /// The aim frozen when a combo starts; combo triggers use it because aimVector keeps following
    /// the keys while the combo plays.
    /// </summary>
    private Vector3 comboAimVector;
    private Vector3 lastMovementVector;
    /// <summary>
    /// While above zero walking is blocked; it is also sent to the other side in the full state.
    /// </summary>
    private float attackBlockMoveTimer;
    private ITargetable aimTarget;

    /// <summary>
    /// Spendable bars, capped at specialsBarsMax; specialsCounter fills toward specialsCounterMax
    /// and becomes one bar when full.
    /// </summary>
    private int specialsBars;
    private int specialsBarsMax;
    private int specialsCounter;
    private int specialsCounterMax;
    private float specialsCounterPassiveTimer;
    private float specialsCounterPassiveTimerMax;
    /// <summary>
    /// Null while no combo is being entered; any list, even an empty one, sends every button to
    /// ComboAdd.
    /// </summary>
    private List<GamepadButton> comboButtonList;
    private bool comboActive;

    private float stunnedTimer;
    /// <summary>
    /// Absolute Time.time before which a new stun is refused.
    /// </summary>
    private float stunnedImmuneTimer;
    /// <summary>
    /// Absolute Time.time at which the dead player respawns.
    /// </summary>
    private float deadRespawnTimer;
    private Vector3 respawnPosition;
    /// <summary>
    /// Counts units registered as attacking the player; CanAddAttacker caps it at 8.
    /// </summary>
    private int attackerCount;
    private ushort uniqueId;

    private void Awake() {
        instance = this;
        playerInfo = GameState.playerInfo;
        comboInfo = GameState.comboInfo;
        unitAnimation = transform.GetComponent<UnitAnimation>();
        // Hooking the animation callbacks is what brings combo effects and combo ends back to this
        // class.
        unitAnimation.onAnimTrigger = OnAnimTrigger;
        unitAnimation.onAnimComplete = OnAnimComplete;
        // In multiplayer the id comes from Multiplayer, picked by whether this side has authority;
        // otherwise GameHandler hands out the next id.
        uniqueId = Multiplayer.IsActive() ? Multiplayer.GetPlayerUniqueId(Multiplayer.HasAuthority()) : GameHandler.GetNextUniqueId();

        healthMax = playerInfo.GetHealth();
        health = healthMax;
        movementSpeed = playerInfo.GetMovementSpeed();
        specialsBarsMax = playerInfo.GetSpecialsBarsMax();
        // Bars start from the starting-combo stat, not from zero.
        specialsBars = playerInfo.GetStartingCombo();
        specialsCounterMax = playerInfo.GetSpecialsCounterMax();
        // Seconds per passive counter point, the passive stat spread over one full counter. For
        // example, a stat of 20 with a counter max of 10 gives one point every 2 seconds, which is
        // one bar in 20 seconds. A result of zero turns passive filling off.
        specialsCounterPassiveTimerMax = playerInfo.GetPassiveCombo() / specialsCounterMax;

        // The player starts facing down; lastMovementVector starts the same so the first idle
        // animation faces down too.
        aimVector = new Vector3(0, -1);
        lastMovementVector = aimVector;
        // Respawns return the player to where it stood when it woke.
        respawnPosition = transform.position;
        transform.Find("Stunned").gameObject.SetActive(false);
    }

    private void Update() {
        // This runs before the state switch, so the counter also fills while stunned or dead.
        // Subtracting the period instead of resetting keeps the extra time: with a 2 s period, a
        // timer at 2.3 s carries 0.3 s over.
        if (specialsCounterPassiveTimerMax > 0f) {
            specialsCounterPassiveTimer += Time.deltaTime;
            if (specialsCounterPassiveTimer >= specialsCounterPassiveTimerMax) {
                specialsCounterPassiveTimer -= specialsCounterPassiveTimerMax;
                AddSpecialsCounter(1);
            }
        }

        switch (state) {
            case State.Normal:
                UpdateMovement();
                // Sent on every Normal frame, before the combo check, so the other side still sees
                // the position during a combo.
                Multiplayer_Both.Send_PlayerData(new Network_PlayerFullState(GetPosition(), GetMoveVector(), attackBlockMoveTimer));
                // A playing combo takes no new input, but movement above still runs, which is why
                // combo effects aim with comboAimVector.
                if (comboActive) break;
                HighlightAimTarget();
                // Entry opens only with at least one bar and none already open; the buttons
                // pressed after it pick the combo.
                if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Combo) && comboButtonList == null && specialsBars > 0) {
                    comboButtonList = new List<GamepadButton>();
                }
                if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Attack_X)) ButtonPressed(GamepadButton.X);
                if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Attack_Y)) ButtonPressed(GamepadButton.Y);
                // Dash reaches ButtonPressed as A, which only does something inside a combo
                // sequence.
                if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Dash)) ButtonPressed(GamepadButton.A);
                if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Counter)) ButtonPressed(GamepadButton.B);
                break;
            case State.Stunned:
                // While stunned no input is read; StunOver returns the player to Normal once the
                // timer runs out.
                stunnedTimer -= Time.deltaTime;
                if (stunnedTimer <= 0f) StunOver();
                break;
            case State.Dead:
                // Compares against the absolute time set in PlayerDead.
                if (Time.time >= deadRespawnTimer) Respawn();
                break;
        }
    }

    private void UpdateMovement() {
        Vector3 movementVector = InputHandler.GetMovementVector();
        isMoving = movementVector != Vector3.zero;
        // Aim follows the keys even while walking is blocked, so a strike right after another one
        // can turn.
        if (isMoving) aimVector = movementVector;
        if (attackBlockMoveTimer > 0f) {
            attackBlockMoveTimer -= Time.deltaTime;
            // While the block is positive the player stands still, even with keys held.
            isMoving = false;
        }
        if (isMoving) {
            float moveDistance = movementSpeed * Time.deltaTime;
            // A path blocker within this frame's step cancels the whole step, but the walk
            // animation and lastMovementVector still follow the keys.
            if (TestRaycast(movementVector, moveDistance).collider == null) {
                transform.position += movementVector * moveDistance;
            }
            lastMovementVector = movementVector;
            unitAnimation.MovementDir(movementVector, UnitAnimType.Walk);
        } else if (attackBlockMoveTimer <= 0f) {
            unitAnimation.MovementDir(lastMovementVector, UnitAnimType.Idle);
        }
    }

    private RaycastHit2D TestRaycast(Vector3 dir, float distance) {
        return Physics2D.Raycast(GetPosition(), dir, distance, GameHandler.layerMaskPathBlockers);
    }

    /// <summary>
    /// The enemy a press would strike shows the highlight on its pending health buttons.
    /// </summary>
    private void HighlightAimTarget() {
        // Uses the same GetClosestTarget call as Attack, so the highlighted enemy is the one the
        // next X or Y strikes; the highlight only moves when that target changes.
        ITargetable target = Unit.GetClosestTarget(InputHandler.GetMovementVector());
        if (target == aimTarget) return;
        if (aimTarget != null) aimTarget.HideHighlightHealthButtons();
        aimTarget = target;
        if (aimTarget != null) aimTarget.ShowHighlightHealthButtons();
    }

    /// <summary>
    /// While a combo is being entered every button goes to it; otherwise X and Y attack and B counters.
    /// </summary>
    private void ButtonPressed(GamepadButton gamepadButton) {
        if (comboButtonList != null) {
            ComboAdd(gamepadButton);
        } else if (gamepadButton == GamepadButton.X || gamepadButton == GamepadButton.Y) {
            Attack(gamepadButton);
        } else if (gamepadButton == GamepadButton.B) {
            Counter();
        }
    }

    #region Attack

    /// <summary>
    /// Strikes the closest enemy toward the movement keys, lunging next to it; while SuperSelf
    /// runs any button matches.
    /// </summary>
    private void Attack(GamepadButton gamepadButton) {
        ITargetable target = Unit.GetClosestTarget(InputHandler.GetMovementVector());
        // Every press blocks walking for ATTACK_BLOCK_MOVE_TIME, whether it hits or misses.
        attackBlockMoveTimer = ATTACK_BLOCK_MOVE_TIME;
        if (target == null) {
            // With no target the swing goes along aimVector; only the animation and the message
            // happen.
            unitAnimation.PlayAnimForced(UnitAnimType.Sword, aimVector);
            Multiplayer_Both.Send_PlayerData(new Network_PlayerAttack(aimVector, GetPosition(), gamepadButton));
            return;
        }
        aimVector = (target.GetPosition() - GetPosition()).normalized;
        // Lunge: a target farther than LUNGE_DISTANCE pulls the player to that distance from it.
        // For example, a target 40 units to the right moves the player 30 units right, 10 short of
        // it; a target within 10 leaves the player in place.
        if (Vector3.Distance(GetPosition(), target.GetPosition()) > LUNGE_DISTANCE) {
            transform.position = target.GetPosition() - aimVector * LUNGE_DISTANCE;
        }
        unitAnimation.PlayAnimForced(UnitAnimType.Sword, aimVector);
        Multiplayer_Both.Send_PlayerData(new Network_PlayerAttackTarget(target, GetPosition(), gamepadButton));
        // The message above carries the button actually pressed, never All.
        GamepadButton hitButton = Combo_SuperSelf.IsActive() ? GamepadButton.All : gamepadButton;
        // Heroes take the button through their own Damage; other targets go through
        // Unit.PlayerAttack with the 90 degree cone and 60 reach. Only a hit feeds the counter,
        // one point per hit.
        bool hit = target is Hero ? target.Damage(hitButton, this) : Unit.PlayerAttack(aimVector, ATTACK_FOV, ATTACK_REACH, hitButton, target, this);
        if (hit) AddSpecialsCounter(1);
    }

    /// <summary>
    /// Counters the attacker about to strike, else an enemy in reach, by priority first.
    /// </summary>
    private void Counter() {
        ICounterable counterable = Unit.GetPlayerCounterTarget_FromAttackers();
        if (counterable == null) counterable = Unit.GetPlayerCounterTarget();
        // The move block, animation and message happen even when nothing is countered, so a missed
        // counter still costs the standing time.
        attackBlockMoveTimer = ATTACK_BLOCK_MOVE_TIME;
        // A target that is found but cannot be countered right now is left alone and gives no
        // counter point.
        if (counterable != null && counterable.CanBeCountered()) {
            aimVector = (counterable.GetPosition() - GetPosition()).normalized;
            counterable.GetCountered();
            AddSpecialsCounter(1);
        }
        unitAnimation.PlayAnimForced(UnitAnimType.Counter, aimVector);
        Multiplayer_Both.Send_PlayerData(new Network_PlayerAttack(aimVector, GetPosition(), GamepadButton.B));
    }

    #endregion

    #region Combo

    private void AddSpecialsCounter(int amount) {
        // At full bars the counter stops growing, so points gained then are lost.
        if (specialsBars >= specialsBarsMax) return;
        specialsCounter += amount;
        // At most one bar per call: with a max of 10 and 9 stored, adding 1 gives a bar and leaves
        // 0.
        if (specialsCounter >= specialsCounterMax) {
            specialsCounter -= specialsCounterMax;
            specialsBars++;
        }
    }

    public int GetSpecialsBars() {
        return specialsBars;
    }

    /// <summary>
    /// A sequence that is a known combo's runs it if the bars pay for it; four buttons that are
    /// none are lost.
    /// </summary>
    private void ComboAdd(GamepadButton gamepadButton) {
        comboButtonList.Add(gamepadButton);
        // After every press the whole entered sequence is compared with each known combo, so a
        // combo fires as soon as its last button is in.
        foreach (Combo combo in comboInfo.GetKnownCombos()) {
            if (!GameState.ComboInfo.GetComboButtons(combo).SequenceEqual(comboButtonList)) continue;
            // A matching sequence is closed whether or not it can be paid; with too few bars the
            // entry ends, nothing is charged and no combo runs.
            comboButtonList = null;
            if (GameState.ComboInfo.GetComboBarCost(combo) <= specialsBars) {
                specialsBars -= GameState.ComboInfo.GetComboBarCost(combo);
                ComboCompleted(combo);
            }
            return;
        }
        if (comboButtonList.Count >= COMBO_LENGTH) comboButtonList = null;
    }

    /// <summary>
    /// Plays the combo's animation toward the aim; its triggers apply the effect (OnAnimTrigger),
    /// its end gives the player back (OnAnimComplete).
    /// </summary>
    private void ComboCompleted(Combo combo) {
        // Sent before any local effect, so the other side starts the same combo with this aim and
        // position.
        Multiplayer_Both.Send_PlayerData(new Network_PlayerCombo(aimVector, GetPosition(), combo));
        comboActive = true;
        // A 999 s block keeps walking stopped until OnAnimComplete sets it back to zero when the
        // combo ends.
        attackBlockMoveTimer = 999f;
        comboAimVector = aimVector;
        if (combo == Combo.SuperSlash) {
            GameHandler.FootstepsSoundPause();
            // The body stays on layer 13 for the whole SuperSlash chain; OnAnimComplete puts it
            // back on layer 0 after ComboSuperSlashEnd.
            transform.Find("Body").gameObject.layer = 13;
            GameHandler.EffectsCamera_Enable(2.5f, .7f);
            // SuperSlash's object is made here at the start, unlike the combos whose objects
            // OnAnimTrigger creates.
            new Combo_SuperSlash(comboInfo);
        }
        unitAnimation.PlayAnimForced(GetComboAnimType(combo), aimVector);
    }

    private static UnitAnimType GetComboAnimType(Combo combo) {
        switch (combo) {
            // Values not listed fall back to the Spike animation.
            default:
            case Combo.Spike:           return UnitAnimType.ComboSpike;
            case Combo.Whirlwind:       return UnitAnimType.ComboWhirlwind;
            case Combo.Healing:         return UnitAnimType.ComboHeal;
            case Combo.Shield:          return UnitAnimType.ComboShield;
            case Combo.Flurry:          return UnitAnimType.ComboFlurry;
            case Combo.Inspire:         return UnitAnimType.ComboBoostMinions;
            case Combo.Earthshatter:    return UnitAnimType.ComboEarthshatter;
            case Combo.Refresh:         return UnitAnimType.ComboRefresh;
            case Combo.Bolt:            return UnitAnimType.ComboBolt;
            case Combo.SuperSlash:      return UnitAnimType.ComboSuperSlashStart;
            case Combo.SuperSelf:       return UnitAnimType.ComboSuperSelf;
        }
    }

    private void OnAnimTrigger(string trigger) {
        Vector3 position = GetPosition();
        // The animation names the trigger, and each case reads its combo's effect from comboInfo,
        // whose shape differs per combo: a float, an int or a float array.
        switch (trigger) {
            case "COMBO_SPIKE":
                float[] spike = (float[])comboInfo.GetEffect(Combo.Spike);
                GameHandler.ShakeCamera(2f, .1f);
                // The fourth argument is the cone angle and the fifth the reach, as the Whirlwind
                // and Flurry calls show, so spike[1] is the angle and spike[0] the reach.
                Unit.PlayerComboAttack(position, Combo.Spike, comboAimVector, spike[1], spike[0]);
                break;
            case "COMBO_WHIRLWIND_RIGHT":
                // A full 360 degree circle whose reach is the effect value.
                Unit.PlayerComboAttack(position, Combo.Whirlwind, comboAimVector, 360f, (float)comboInfo.GetEffect(Combo.Whirlwind));
                break;
            case "COMBO_SHIELD":
                // Placed 30 units ahead along the combo aim and turned to face it; the sprite's x
                // scale is 10 and its y scale is the effect value.
                Transform shieldTransform = Instantiate(SpriteHolder.instance.t_pfCombo_Shield, position + comboAimVector * 30f, Quaternion.identity);
                shieldTransform.localEulerAngles = new Vector3(0, 0, MyUtils.GetAngleFromVector(comboAimVector));
                shieldTransform.Find("Sprite").localScale = new Vector3(10, (float)comboInfo.GetEffect(Combo.Shield));
                break;
            case "COMBO_HEAL":
                Sound_Manager.PlaySound(Sound.Combo_Healing, position);
                // An instant heal with the green flash, clamped to healthMax by HealthHeal.
                HealthHeal((int)comboInfo.GetEffect(Combo.Healing), true);
                break;
            case "COMBO_REFRESH":
                Sound_Manager.PlaySound(Sound.Combo_Healing, position);
                float[] refresh = (float[])comboInfo.GetEffect(Combo.Refresh);
                // refresh[0] is the heal per second and refresh[1] the duration, spread over
                // frames by HealOverTime.
                HealOverTime(refresh[0], refresh[1]);
                break;
            case "COMBO_BOLT":
                Sound_Manager.PlaySound(Sound.Combo_Healing, position);
                new Combo_Bolt(this, comboAimVector, comboInfo);
                break;
            case "COMBO_SUPERSELF":
                Sound_Manager.PlaySound(Sound.Combo_Healing, position);
                new Combo_SuperSelf(comboInfo);
                break;
            case "COMBO_BOOSTMINIONS":
                float[] inspire = (float[])comboInfo.GetEffect(Combo.Inspire);
                // inspire[0] is the radius, so the circle effect grows to twice it; inspire[1] is
                // how long each boosted minion keeps its fire and its boost.
                Instantiate(SpriteHolder.instance.t_pfEffect_BoostMinionsCircle, position, Quaternion.identity).GetComponent<Effect_BoostMinionsCircle>().maxSize = inspire[0] * 2f;
                foreach (ITargetable target in Unit.GetUnitsInsideAoeArea(position, inspire[0], false)) {
                    // Only Friendly units in the area are boosted; any other target is skipped.
                    if (!(target is Friendly)) continue;
                    Transform fire = Instantiate(SpriteHolder.instance.t_pfEffect_BoostMinionsFire);
                    fire.parent = target.GetTransform();
                    fire.localPosition = Vector3.zero;
                    fire.GetComponent<Effect_BoostMinionsFire>().SetTimer(inspire[1]);
                    (target as Friendly).BoostMinion(inspire[1]);
                }
                break;
            case "COMBO_EARTHSHATTER":
                float[] earthshatter = (float[])comboInfo.GetEffect(Combo.Earthshatter);
                Sound_Manager.PlaySound(Sound.Combo_Earthshatter, position);
                Instantiate(SpriteHolder.instance.t_pfEffect_Earthshatter, position, Quaternion.identity);
                GameHandler.ShakeCamera(10f, .2f);
                // Only the last field comes from the effect (earthshatter[1]); every other field
                // is 1.
                Damage_Info buildingDamageInfo = new Damage_Info(1, 1, 1, 1, 1, (int)earthshatter[1]);
                // Units inside earthshatter[0] are stunned rather than damaged, while buildings in
                // the same radius take the damage info above.
                foreach (ITargetable target in Unit.GetUnitsInsideAoeArea(position, earthshatter[0], true)) {
                    target.GetStunned();
                }
                foreach (ITargetable target in Building.GetTargetsInsideAoeArea_Alive(position, earthshatter[0], true)) {
                    target.Damage(this, buildingDamageInfo);
                }
                break;
        }
    }

    /// <summary>
    /// Flurry's slashes land as its animation ends; SuperSlash slides and ends after its start.
    /// A finished combo gives the player back.
    /// </summary>
    private void OnAnimComplete(UnitAnim unitAnim) {
        UnitAnimType unitAnimType = UnitAnimation.ConvertUnitAnimToUnitAnimType(unitAnim);
        switch (unitAnimType) {
            // The SuperSlash chain runs start, then slide, then end; these cases return before the
            // combo check, so the combo stays active between its parts.
            case UnitAnimType.ComboSuperSlashStart:
                unitAnimation.PlayAnimForced(UnitAnimType.ComboSuperSlashSlide, comboAimVector);
                return;
            case UnitAnimType.ComboSuperSlashSlide:
                unitAnimation.PlayAnimForced(UnitAnimType.ComboSuperSlashEnd, comboAimVector);
                return;
            case UnitAnimType.ComboSuperSlashEnd:
                transform.Find("Body").gameObject.layer = 0;
                break;
            case UnitAnimType.ComboFlurry:
                // Flurry strikes once, when its animation ends, with the normal cone and half the
                // normal reach, 30 units.
                Unit.PlayerComboAttack(GetPosition(), Combo.Flurry, comboAimVector, ATTACK_FOV, ATTACK_REACH / 2f);
                break;
        }
        // When any combo animation ends, input is read again and walking is unblocked; sword and
        // counter animations pass through with no effect.
        if (UnitSkeleton.IsComboAnim(unitAnimType)) {
            comboActive = false;
            attackBlockMoveTimer = 0f;
        }
    }

    /// <summary>
    /// Heals healPerSecond every second for duration seconds.
    /// </summary>
    private void HealOverTime(float healPerSecond, float duration) {
        float time = 0f;
        int healed = 0;
        // Runs each frame through FunctionUpdater; the lambda returns true once the heal is over
        // or the player is dead or destroyed.
        FunctionUpdater.NewFunc(() => {
            if (this == null || dead) return true;
            time += Time.deltaTime;
            // Heals from the running total so fractions are not lost. At 10 per second over 3 s,
            // frames at 0.25 s and 0.5 s give totals of 2 and 5, so 2 and then 3 are healed; the
            // last frame caps time at 3 for a total of 30.
            int total = (int)(Mathf.Min(time, duration) * healPerSecond);
            HealthHeal(total - healed, false);
            healed = total;
            return time >= duration;
        }, "PlayerRefresh");
    }

    #endregion

    #region Health

    public int GetHealth() {
        return health;
    }

    public void HealthHeal(int amount, bool flash) {
        // Anything above healthMax is dropped; combo heals flash, healing over time does not.
        health = Mathf.Min(health + amount, healthMax);
        if (flash) FlashBody(new Color(0f, 1f, 0f), "HealthHealFlash");
    }

    /// <summary>
    /// The body shows color and fades back to white in half a second.
    /// </summary>
    private void FlashBody(Color color, string name) {
        // Renderer.material gives this renderer its own material instance, so only this body
        // changes color.
        Material mat = transform.Find("Body").GetComponent<MeshRenderer>().material;
        float fade = 0f;
        // The name lets PlayerDead stop a damage flash that is still running.
        FunctionUpdater.NewFunc(() => {
            fade += 2f * Time.deltaTime;
            mat.color = Color.Lerp(color, Color.white, fade);
            return fade >= 1f;
        }, name, true);
    }

    /// <summary>
    /// Nothing is taken while dead or invulnerable; at zero the player dies.
    /// </summary>
    private void HealthDamage(int amount) {
        if (dead || IsInvulnerable()) return;
        health = Mathf.Max(0, health - amount);
        Sound_Manager.PlaySound(Sound.Player_Hit, GetPosition());
        // The other side gets the amount after health has changed, whether or not the hit kills.
        Multiplayer_Both.Send_PlayerData(new Network_PlayerDamage(amount));
        if (health <= 0) {
            PlayerDead();
        } else {
            // Only hits the player survives flash red; the dead look is set in PlayerDead instead.
            FlashBody(new Color(1f, 0f, 0f), "PlayerDamageColor");
        }
    }

    /// <summary>
    /// During a combo and in the tutorial battle.
    /// </summary>
    private bool IsInvulnerable() {
        return comboActive || GameState_Tutorial.active;
    }

    /// <summary>
    /// The player comes back at the respawn position after 30 seconds (15 in multiplayer defense).
    /// </summary>
    private void PlayerDead() {
        Debug.Log("Player Dead!");
        // Stops a running red flash, which would otherwise fade the color back over the
        // translucent death color set below.
        FunctionUpdater.StopAllFunc("PlayerDamageColor");
        dead = true;
        // Drops any half-entered combo.
        comboButtonList = null;
        // A running stun is ended first, so the stun marker is hidden and StunOver is sent before
        // the state becomes Dead.
        if (state == State.Stunned) StunOver();
        state = State.Dead;
        // Example: dying at Time.time 100 outside multiplayer defense respawns the player at 130.
        deadRespawnTimer = Time.time + (GameState.IsGameMode_Multiplayer_Defense() ? 15f : 30f);
        // Alpha .2 makes the body faint until Respawn sets it back to white.
        transform.Find("Body").GetComponent<MeshRenderer>().material.color = new Color(1f, 1f, 1f, .2f);
    }

    private void Respawn() {
        dead = false;
        // The attacker count starts again from zero, health is full, and the player returns to the
        // position taken in Awake.
        attackerCount = 0;
        health = healthMax;
        transform.position = respawnPosition;
        state = State.Normal;
        transform.Find("Body").GetComponent<MeshRenderer>().material.color = Color.white;
        Multiplayer_Both.Send_PlayerData(new Network_PlayerSimpleAction(Network_PlayerSimpleAction.Type.Respawn));
    }

    public void Damage(ITargetable attacker, Damage_Info damageInfo) {
        HealthDamage(damageInfo.player);
        // Units and heroes push the player back half a unit.
        Knockback(attacker.GetPosition(), .5f);
        Blood_Handler.SpawnBlood(GetPosition(), GetPosition() - attacker.GetPosition());
    }

    public void Damage(ITargetableObject attackerObject, Damage_Info damageInfo) {
        HealthDamage(damageInfo.player);
        // Objects such as projectiles push the player back 2 units.
        Knockback(attackerObject.GetPosition(), 2f);
        Blood_Handler.SpawnBlood(GetPosition(), GetPosition() - attackerObject.GetPosition());
    }

    /// <summary>
    /// The player has no button sequence: another player's sword cannot hit it.
    /// </summary>
    public bool Damage(GamepadButton gamepadButton, ITargetable attacker) {
        Debug.LogError("PLAYER DAMAGED BY PLAYER!");
        return false;
    }

    public void DamagePlayerCombo(Combo combo) {
        // Only logged; no health is taken.
        Debug.LogError("PLAYER DAMAGED BY PLAYER! PLAYERCOMBO");
    }

    public List<GamepadButton> GetHealthButtonList() {
        // Null because the player has no health buttons.
        return null;
    }

    /// <summary>
    /// The player shows no health buttons, so there is nothing to highlight.
    /// </summary>
    public void ShowHighlightHealthButtons() {
        Debug.LogError("PLAYER HAS NO HEALTH BUTTONS!");
    }

    public void HideHighlightHealthButtons() {
        Debug.LogError("PLAYER HAS NO HEALTH BUTTONS!");
    }

    #endregion

    #region Stun

    /// <summary>
    /// A stun lasts 1.15 s and no new one takes for 2.3 s from its start; none while dead or invulnerable.
    /// </summary>
    public void GetStunned() {
        // Only Normal passes, so a stun is also refused while stunned or dead. Example: a stun at
        // 10.0 ends at 11.15, and the next one can land from 12.3.
        if (state != State.Normal || IsInvulnerable() || Time.time < stunnedImmuneTimer) return;
        stunnedImmuneTimer = Time.time + 2.3f;
        stunnedTimer = 1.15f;
        state = State.Stunned;
        isMoving = false;
        // Clears any half-entered combo.
        comboButtonList = null;
        transform.Find("Stunned").gameObject.SetActive(true);
        // Idle toward the last movement, so the walk animation stops for the stun.
        unitAnimation.MovementDir(lastMovementVector, UnitAnimType.Idle);
        Multiplayer_Both.Send_PlayerData(new Network_PlayerSimpleAction(Network_PlayerSimpleAction.Type.StunStart));
    }

    /// <summary>
    /// Reached both when the stun timer runs out and from PlayerDead.
    /// </summary>
    private void StunOver() {
        state = State.Normal;
        transform.Find("Stunned").gameObject.SetActive(false);
        Multiplayer_Both.Send_PlayerData(new Network_PlayerSimpleAction(Network_PlayerSimpleAction.Type.StunOver));
    }

    #endregion

    #region Targetable

    public Vector3 GetPosition() {
        return transform.position;
    }

    public Transform GetTransform() {
        return transform;
    }

    public float GetSize() {
        // The player reports no size.
        return 0f;
    }

    public ushort GetUniqueId() {
        return uniqueId;
    }

    public bool IsEnemy() {
        return false;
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

    public bool CanBeTargeted() {
        // The player can be targeted only while alive.
        return !dead;
    }

    public bool CanAddAttacker() {
        // At most 8 attackers can register at once; AddAttacker and RemAttacker keep the count,
        // and Respawn zeroes it.
        return attackerCount < 8;
    }

    public void AddAttacker() {
        attackerCount++;
    }

    public void RemAttacker() {
        attackerCount--;
    }

    public float GetMoveSpeed() {
        // Zero while standing or blocked by a strike, even with keys held.
        return isMoving ? movementSpeed : 0f;
    }

    public Vector3 GetMoveVector() {
        // Also what the full state sends as the movement direction.
        return isMoving ? lastMovementVector : Vector3.zero;
    }

    public void TeleportTo(Vector3 pos) {
        transform.position = pos;
    }

    /// <summary>
    /// Pushed away from from, stopping one unit short of a blocker.
    /// </summary>
    public void Knockback(Vector3 from, float distance) {
        Vector3 dir = (GetPosition() - from).normalized;
        RaycastHit2D raycastHit = TestRaycast(dir, distance);
        if (raycastHit.collider != null) {
            // Example: a 2 unit push toward a wall 1.5 away is cut to 0.5.
            distance = raycastHit.distance - 1f;
        }
        transform.position += dir * distance;
    }

    #endregion

    #region Network

    /// <summary>
    /// The first byte of every player message; the receiver strips it before Load.
    /// </summary>
    public enum Network_PlayerData_Type {
        /// <summary>
        /// The values continue after the unit messages' 0 to 7, so each player message has its own
        /// first byte.
        /// </summary>
        FullState = 8,
        Dash,
        Attack,
        AttackTarget,
        Combo,
        Damage,
        SimpleAction,
    }

    /// <summary>
    /// Sent as Unit.Network_UnitData is: the network type byte, '8' (FullState) to '>' (SimpleAction)
    /// after the units' '0' to '7', then the Save() bytes.
    /// </summary>
    public interface Network_PlayerData {
        byte[] Save();
        byte GetNetworkTypeByte() {
            // Save is built whole just to read its first byte, which every Save here writes as the
            // type.
            return (byte)('0' + Save()[0]);
        }
        bool DoSendAsReliable() {
            // Reliable unless a message overrides it, as FullState does.
            return true;
        }
    }

    /// <summary>
    /// Position 0-3, movement direction 4-5, move block timer 6-9 (a float). Sent unreliably: it
    /// repeats every frame, so a lost one is followed by the next.
    /// </summary>
    public struct Network_PlayerFullState : Network_PlayerData {
        public Vector3 position;
        public Vector3 movementVector;
        public float attackBlockMoveTimer;

        public Network_PlayerFullState(Vector3 position, Vector3 movementVector, float attackBlockMoveTimer) {
            this.position = position;
            this.movementVector = movementVector;
            this.attackBlockMoveTimer = attackBlockMoveTimer;
        }

        public byte[] Save() {
            // 11 bytes in all: type, 4 for position, 2 for direction and 4 for the float. Load
            // offsets count from 0 because the type byte is already stripped.
            List<byte> byteList = new List<byte>() { (byte)Network_PlayerData_Type.FullState };
            byteList.AddRange(MyUtils.Save_BytePos(position));
            byteList.AddRange(MyUtils.Save_ByteDir(movementVector));
            byteList.AddRange(System.BitConverter.GetBytes(attackBlockMoveTimer));
            return byteList.ToArray();
        }

        public bool DoSendAsReliable() {
            return false;
        }

        public static Network_PlayerFullState Load(byte[] byteArr) {
            return new Network_PlayerFullState(MyUtils.Load_BytePos(byteArr, 0), MyUtils.Load_ByteDir(byteArr, 4), System.BitConverter.ToSingle(byteArr, 6));
        }
    }

    /// <summary>
    /// From 0-3, to 4-7.
    /// </summary>
    public struct Network_PlayerDash : Network_PlayerData {
        public Vector3 from;
        public Vector3 to;

        public Network_PlayerDash(Vector3 from, Vector3 to) {
            this.from = from;
            this.to = to;
        }

        public byte[] Save() {
            // 9 bytes: type and two 4-byte positions.
            List<byte> byteList = new List<byte>() { (byte)Network_PlayerData_Type.Dash };
            byteList.AddRange(MyUtils.Save_BytePos(from));
            byteList.AddRange(MyUtils.Save_BytePos(to));
            return byteList.ToArray();
        }

        public static Network_PlayerDash Load(byte[] byteArr) {
            return new Network_PlayerDash(MyUtils.Load_BytePos(byteArr, 0), MyUtils.Load_BytePos(byteArr, 4));
        }
    }

    /// <summary>
    /// Aim 0-1, position 2-5, button 6.
    /// </summary>
    public struct Network_PlayerAttack : Network_PlayerData {
        public Vector3 aimVector;
        public Vector3 position;
        public GamepadButton gamepadButton;

        public Network_PlayerAttack(Vector3 aimVector, Vector3 position, GamepadButton gamepadButton) {
            this.aimVector = aimVector;
            this.position = position;
            this.gamepadButton = gamepadButton;
        }

        public byte[] Save() {
            List<byte> byteList = new List<byte>() { (byte)Network_PlayerData_Type.Attack };
            byteList.AddRange(MyUtils.Save_ByteDir(aimVector));
            byteList.AddRange(MyUtils.Save_BytePos(position));
            // GamepadButton fits in one byte, X at 0 through All at 4.
            byteList.Add((byte)gamepadButton);
            return byteList.ToArray();
        }

        public static Network_PlayerAttack Load(byte[] byteArr) {
            return new Network_PlayerAttack(MyUtils.Load_ByteDir(byteArr, 0), MyUtils.Load_BytePos(byteArr, 2), (GamepadButton)byteArr[6]);
        }
    }

    /// <summary>
    /// Target id 0-1 (0 for none), position 2-5, button 6.
    /// </summary>
    public struct Network_PlayerAttackTarget : Network_PlayerData {
        public ITargetable target;
        public Vector3 position;
        public GamepadButton gamepadButton;

        public Network_PlayerAttackTarget(ITargetable target, Vector3 position, GamepadButton gamepadButton) {
            this.target = target;
            this.position = position;
            this.gamepadButton = gamepadButton;
        }

        public byte[] Save() {
            List<byte> byteList = new List<byte>() { (byte)Network_PlayerData_Type.AttackTarget };
            // Id 0 is written when there is no target; on load the id is looked up through
            // GameHandler, so the target needs the same id on the receiving side.
            byteList.AddRange(MyUtils.Save_ByteUShort(target == null ? (ushort)0 : target.GetUniqueId()));
            byteList.AddRange(MyUtils.Save_BytePos(position));
            byteList.Add((byte)gamepadButton);
            return byteList.ToArray();
        }

        public static Network_PlayerAttackTarget Load(byte[] byteArr) {
            return new Network_PlayerAttackTarget(GameHandler.GetITargetableWithUniqueId(MyUtils.Load_ByteUShort(byteArr, 0)), MyUtils.Load_BytePos(byteArr, 2), (GamepadButton)byteArr[6]);
        }
    }

    /// <summary>
    /// Aim 0-1, position 2-5, combo 6 (255 for none).
    /// </summary>
    public struct Network_PlayerCombo : Network_PlayerData {
        public Vector3 aimVector;
        public Vector3 position;
        public Combo? combo;

        public Network_PlayerCombo(Vector3 aimVector, Vector3 position, Combo? combo) {
            this.aimVector = aimVector;
            this.position = position;
            this.combo = combo;
        }

        public byte[] Save() {
            List<byte> byteList = new List<byte>() { (byte)Network_PlayerData_Type.Combo };
            byteList.AddRange(MyUtils.Save_ByteDir(aimVector));
            byteList.AddRange(MyUtils.Save_BytePos(position));
            // 255 lies outside Combo's 11 values, 0 to 10, so it can mark none.
            byteList.Add(combo == null ? (byte)255 : (byte)combo);
            return byteList.ToArray();
        }

        public static Network_PlayerCombo Load(byte[] byteArr) {
            Combo? combo = null;
            if (byteArr[6] != 255) combo = (Combo)byteArr[6];
            return new Network_PlayerCombo(MyUtils.Load_ByteDir(byteArr, 0), MyUtils.Load_BytePos(byteArr, 2), combo);
        }
    }

    /// <summary>
    /// Amount 0-1.
    /// </summary>
    public struct Network_PlayerDamage : Network_PlayerData {
        public int damageAmount;

        public Network_PlayerDamage(int damageAmount) {
            this.damageAmount = damageAmount;
        }

        public byte[] Save() {
            List<byte> byteList = new List<byte>() { (byte)Network_PlayerData_Type.Damage };
            // Cast to ushort, so only amounts from 0 to 65535 arrive unchanged.
            byteList.AddRange(MyUtils.Save_ByteUShort((ushort)damageAmount));
            return byteList.ToArray();
        }

        public static Network_PlayerDamage Load(byte[] byteArr) {
            return new Network_PlayerDamage(MyUtils.Load_ByteUShort(byteArr, 0));
        }
    }

    /// <summary>
    /// Action 0.
    /// </summary>
    public struct Network_PlayerSimpleAction : Network_PlayerData {
        public Type type;

        public enum Type {
            Respawn,
            StunStart,
            StunOver,
        }

        public Network_PlayerSimpleAction(Type type) {
            this.type = type;
        }

        public byte[] Save() {
            // Two bytes, type then action; Load reads the action at 0 because the type byte is
            // stripped.
            return new byte[] { (byte)Network_PlayerData_Type.SimpleAction, (byte)type };
        }

        public static Network_PlayerSimpleAction Load(byte[] byteArr) {
            return new Network_PlayerSimpleAction((Type)byteArr[0]);
        }
    }

    #endregion

}
