using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The local player's hero. It walks with the movement keys; X and Y strike the closest enemy unit
/// or hero on its button sequence, B counters the attacker in reach, and the combo button followed
/// by a known combo's four buttons spends specials bars on that combo. Successful hits fill the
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

    public const float ATTACK_REACH = 60f;
    public const float ATTACK_FOV = 90f;
    public const float LUNGE_DISTANCE = 10f;
    public const float ATTACK_BLOCK_MOVE_TIME = .25f;
    public const float COMBO_TIME = .6f;
    public const int COMBO_LENGTH = 4;

    public static Player instance;

    private GameState.PlayerInfo playerInfo;
    private GameState.ComboInfo comboInfo;
    private UnitAnimation unitAnimation;
    private State state;
    private bool dead;
    private int health;
    private int healthMax;
    private float movementSpeed;
    private bool isMoving;
    private Vector3 aimVector;
    private Vector3 lastMovementVector;
    private float attackBlockMoveTimer;
    private float invulnerableTimer;

    private int specialsBars;
    private int specialsBarsMax;
    private int specialsCounter;
    private int specialsCounterMax;
    private float specialsCounterPassiveTimer;
    private float specialsCounterPassiveTimerMax;
    private List<GamepadButton> comboButtonList;

    private float stunnedTimer;
    private float stunnedImmuneTimer;
    private float deadRespawnTimer;
    private Vector3 respawnPosition;
    private int attackerCount;
    private ushort uniqueId;

    private void Awake() {
        instance = this;
        playerInfo = GameState.playerInfo;
        comboInfo = GameState.comboInfo;
        unitAnimation = transform.GetComponent<UnitAnimation>();
        uniqueId = GameHandler.GetNextUniqueId();

        healthMax = playerInfo.GetHealth();
        health = healthMax;
        movementSpeed = playerInfo.GetMovementSpeed();
        specialsBarsMax = playerInfo.GetSpecialsBarsMax();
        specialsBars = Mathf.Min(playerInfo.GetStartingCombo(), specialsBarsMax);
        specialsCounterMax = playerInfo.GetSpecialsCounterMax();
        specialsCounterPassiveTimerMax = playerInfo.GetPassiveCombo() / specialsCounterMax;

        aimVector = new Vector3(0, -1);
        lastMovementVector = aimVector;
        respawnPosition = transform.position;
        state = State.Normal;
        transform.Find("Stunned").gameObject.SetActive(false);
    }

    private void Update() {
        if (invulnerableTimer > 0f) invulnerableTimer -= Time.deltaTime;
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
                if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Combo)) TryStartCombo();
                if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Attack_X)) ButtonPressed(GamepadButton.X);
                if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Attack_Y)) ButtonPressed(GamepadButton.Y);
                if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Dash)) ButtonPressed(GamepadButton.A);
                if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Counter)) ButtonPressed(GamepadButton.B);
                Multiplayer_Both.Send_PlayerData(new Network_PlayerFullState(GetPosition(), GetMoveVector(), attackBlockMoveTimer));
                break;
            case State.Stunned:
                stunnedTimer -= Time.deltaTime;
                if (stunnedTimer <= 0f) StunOver();
                break;
            case State.Dead:
                if (Time.time >= deadRespawnTimer) Respawn();
                break;
        }
    }

    private void UpdateMovement() {
        Vector3 movementVector = InputHandler.GetMovementVector();
        isMoving = movementVector != Vector3.zero;
        if (isMoving) aimVector = movementVector;
        if (attackBlockMoveTimer > 0f) {
            attackBlockMoveTimer -= Time.deltaTime;
            isMoving = false;
        }
        if (isMoving) {
            float moveDistance = movementSpeed * Time.deltaTime;
            if (Physics2D.Raycast(GetPosition(), movementVector, moveDistance, GameHandler.layerMaskPathBlockers).collider == null) {
                transform.position += movementVector * moveDistance;
            }
            lastMovementVector = movementVector;
            unitAnimation.MovementDir(movementVector, UnitAnimType.Walk);
        } else if (attackBlockMoveTimer <= 0f) {
            unitAnimation.MovementDir(lastMovementVector, UnitAnimType.Idle);
        }
    }

    /// <summary>
    /// While a combo is being entered every button goes to it; otherwise X and Y attack and B counters.
    /// </summary>
    private void ButtonPressed(GamepadButton gamepadButton) {
        if (comboButtonList != null) {
            ComboAdd(gamepadButton);
            return;
        }
        switch (gamepadButton) {
            case GamepadButton.X:
            case GamepadButton.Y:
                Attack(gamepadButton);
                break;
            case GamepadButton.B:
                Counter();
                break;
        }
    }

    #region Attack

    /// <summary>
    /// Aims at the closest enemy (toward the movement keys' direction when pressed), lunges next to
    /// it and strikes its button sequence; while SuperSelf runs any button matches.
    /// </summary>
    private void Attack(GamepadButton gamepadButton) {
        GamepadButton hitButton = Combo_SuperSelf.IsActive() ? GamepadButton.All : gamepadButton;
        ITargetable target = Unit.GetClosestTarget(InputHandler.GetMovementVector());
        attackBlockMoveTimer = ATTACK_BLOCK_MOVE_TIME;
        if (target == null) {
            unitAnimation.PlayAnimForced(UnitAnimType.Sword, aimVector);
            Multiplayer_Both.Send_PlayerData(new Network_PlayerAttack(aimVector, GetPosition(), gamepadButton));
            return;
        }
        aimVector = (target.GetPosition() - GetPosition()).normalized;
        if (Vector3.Distance(GetPosition(), target.GetPosition()) > LUNGE_DISTANCE) {
            transform.position = target.GetPosition() - aimVector * LUNGE_DISTANCE;
        }
        unitAnimation.PlayAnimForced(UnitAnimType.Sword, aimVector);
        Multiplayer_Both.Send_PlayerData(new Network_PlayerAttackTarget(target, GetPosition(), gamepadButton));
        bool hit;
        if (target is Hero) {
            hit = target.Damage(hitButton, this);
        } else {
            hit = Unit.PlayerAttack(aimVector, ATTACK_FOV, ATTACK_REACH, hitButton, target, this);
        }
        if (hit) AddSpecialsCounter(1);
    }

    /// <summary>
    /// Counters the attacker about to strike, else the closest enemy in reach, by priority first.
    /// </summary>
    private void Counter() {
        ICounterable counterable = Unit.GetPlayerCounterTarget_FromAttackers();
        if (counterable == null) counterable = Unit.GetPlayerCounterTarget();
        attackBlockMoveTimer = ATTACK_BLOCK_MOVE_TIME;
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
        if (specialsBars >= specialsBarsMax) return;
        specialsCounter += amount;
        if (specialsCounter >= specialsCounterMax) {
            specialsCounter -= specialsCounterMax;
            specialsBars++;
        }
    }

    public int GetSpecialsBars() {
        return specialsBars;
    }

    /// <summary>
    /// Needs at least one specials bar.
    /// </summary>
    private void TryStartCombo() {
        if (comboButtonList == null && specialsBars > 0) {
            comboButtonList = new List<GamepadButton>();
        }
    }

    /// <summary>
    /// After four buttons the sequence is looked up among the known combos; a match the bars can
    /// pay for runs, anything else is lost.
    /// </summary>
    private void ComboAdd(GamepadButton gamepadButton) {
        comboButtonList.Add(gamepadButton);
        if (comboButtonList.Count < COMBO_LENGTH) return;
        Combo? combo = GetCombo(comboButtonList);
        comboButtonList = null;
        if (combo != null && GameState.ComboInfo.GetComboBarCost((Combo)combo) <= specialsBars) {
            specialsBars -= GameState.ComboInfo.GetComboBarCost((Combo)combo);
            ComboCompleted((Combo)combo);
        }
    }

    private Combo? GetCombo(List<GamepadButton> buttonList) {
        foreach (Combo combo in comboInfo.GetKnownCombos()) {
            GamepadButton[] comboButtons = GameState.ComboInfo.GetComboButtons(combo);
            if (comboButtons.Length != buttonList.Count) continue;
            bool match = true;
            for (int i = 0; i < comboButtons.Length; i++) {
                if (comboButtons[i] != buttonList[i]) match = false;
            }
            if (match) return combo;
        }
        return null;
    }

    /// <summary>
    /// Runs the combo's effect around the player and along the aim; the player stands still and
    /// cannot be hurt while it plays.
    /// </summary>
    private void ComboCompleted(Combo combo) {
        Multiplayer_Both.Send_PlayerData(new Network_PlayerCombo(aimVector, GetPosition(), combo));
        attackBlockMoveTimer = COMBO_TIME;
        invulnerableTimer = COMBO_TIME;
        Vector3 position = GetPosition();
        object effect = comboInfo.GetEffect(combo);
        switch (combo) {
            case Combo.Spike:
                unitAnimation.PlayAnimForced(UnitAnimType.ComboSpike, aimVector);
                GameHandler.ShakeCamera(2f, .1f);
                Unit.PlayerComboAttack(position, combo, aimVector, ((float[])effect)[1], ((float[])effect)[0]);
                break;
            case Combo.Whirlwind:
                unitAnimation.PlayAnimForced(UnitAnimType.ComboWhirlwind, aimVector);
                Unit.PlayerComboAttack(position, combo, aimVector, 360f, (float)effect);
                break;
            case Combo.Flurry:
                unitAnimation.PlayAnimForced(UnitAnimType.ComboFlurry, aimVector);
                Unit.PlayerComboAttack(position, combo, aimVector, ATTACK_FOV, ATTACK_REACH / 2f);
                break;
            case Combo.Healing:
                unitAnimation.PlayAnimForced(UnitAnimType.ComboHeal, aimVector);
                Sound_Manager.PlaySound(Sound.Combo_Healing, position);
                HealthHeal((int)effect, true);
                break;
            case Combo.Refresh:
                unitAnimation.PlayAnimForced(UnitAnimType.ComboRefresh, aimVector);
                HealOverTime(((float[])effect)[0], ((float[])effect)[1]);
                break;
            case Combo.Shield:
                unitAnimation.PlayAnimForced(UnitAnimType.ComboShield, aimVector);
                Transform shieldTransform = Instantiate(SpriteHolder.instance.t_pfCombo_Shield, position + aimVector * 30f, Quaternion.identity);
                shieldTransform.localEulerAngles = new Vector3(0, 0, MyUtils.GetAngleFromVector(aimVector));
                shieldTransform.Find("Sprite").localScale = new Vector3(10, (float)effect);
                break;
            case Combo.Bolt:
                unitAnimation.PlayAnimForced(UnitAnimType.ComboBolt, aimVector);
                new Combo_Bolt(this, aimVector, comboInfo);
                break;
            case Combo.Inspire:
                unitAnimation.PlayAnimForced(UnitAnimType.ComboBoostMinions, aimVector);
                foreach (ITargetable target in Unit.GetUnitsInsideAoeArea(position, ((float[])effect)[0], false)) {
                    if (target is Friendly) (target as Friendly).BoostMinion(((float[])effect)[1]);
                }
                break;
            case Combo.Earthshatter:
                unitAnimation.PlayAnimForced(UnitAnimType.ComboEarthshatter, aimVector);
                Sound_Manager.PlaySound(Sound.Combo_Earthshatter, position);
                GameHandler.ShakeCamera(10f, .2f);
                float range = ((float[])effect)[0];
                Damage_Info buildingDamageInfo = new Damage_Info(1, 1, 1, 1, 1, (int)((float[])effect)[1]);
                foreach (ITargetable target in Unit.GetUnitsInsideAoeArea(position, range, true)) {
                    target.GetStunned();
                }
                foreach (ITargetable target in Building.GetTargetsInsideAoeArea_Alive(position, range, true)) {
                    target.Damage(this, buildingDamageInfo);
                }
                break;
            case Combo.SuperSlash:
                unitAnimation.PlayAnimForced(UnitAnimType.ComboSuperSlashStart, aimVector);
                GameHandler.FootstepsSoundPause();
                GameHandler.EffectsCamera_Enable(2.5f, .7f);
                new Combo_SuperSlash(comboInfo);
                break;
            case Combo.SuperSelf:
                unitAnimation.PlayAnimForced(UnitAnimType.ComboSuperSelf, aimVector);
                new Combo_SuperSelf(comboInfo);
                break;
        }
    }

    /// <summary>
    /// Heals healPerSecond every second for duration seconds.
    /// </summary>
    private void HealOverTime(float healPerSecond, float duration) {
        float time = 0f;
        int healed = 0;
        FunctionUpdater.NewFunc(() => {
            if (this == null || dead) return true;
            time += Time.deltaTime;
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
        health = Mathf.Min(health + amount, healthMax);
        if (flash) {
            float otherColor = 0f;
            Color color = new Color(0f, 1f, 0f);
            Material mat = transform.Find("Body").GetComponent<MeshRenderer>().material;
            FunctionUpdater.NewFunc(() => {
                otherColor += 2f * Time.deltaTime;
                color.r = otherColor;
                color.b = otherColor;
                mat.color = color;
                return otherColor >= 1f;
            }, "HealthHealFlash", true);
        }
    }

    /// <summary>
    /// Nothing is taken while dead, during a combo or in the tutorial battle; at zero the player dies.
    /// </summary>
    private void HealthDamage(int amount) {
        if (dead || invulnerableTimer > 0f || GameState_Tutorial.active) return;
        health = Mathf.Max(0, health - amount);
        Sound_Manager.PlaySound(Sound.Player_Hit, GetPosition());
        Multiplayer_Both.Send_PlayerData(new Network_PlayerDamage(amount));
        if (health <= 0) {
            PlayerDead();
        } else {
            float otherColor = 0f;
            Color color = new Color(1f, 0f, 0f);
            Material mat = transform.Find("Body").GetComponent<MeshRenderer>().material;
            FunctionUpdater.NewFunc(() => {
                otherColor += 2f * Time.deltaTime;
                color.g = otherColor;
                color.b = otherColor;
                mat.color = color;
                return otherColor >= 1f;
            }, "PlayerDamageColor", true);
        }
    }

    /// <summary>
    /// The player comes back at the respawn position after 30 seconds (15 in multiplayer defense).
    /// </summary>
    private void PlayerDead() {
        Debug.Log("Player Dead!");
        FunctionUpdater.StopAllFunc("PlayerDamageColor");
        dead = true;
        comboButtonList = null;
        if (state == State.Stunned) StunOver();
        state = State.Dead;
        deadRespawnTimer = Time.time + (GameState.IsGameMode_Multiplayer_Defense() ? 15f : 30f);
        transform.Find("Body").GetComponent<MeshRenderer>().material.color = new Color(1f, 1f, 1f, .2f);
    }

    private void Respawn() {
        dead = false;
        attackerCount = 0;
        health = healthMax;
        transform.position = respawnPosition;
        state = State.Normal;
        transform.Find("Body").GetComponent<MeshRenderer>().material.color = new Color(1f, 1f, 1f, 1f);
        Multiplayer_Both.Send_PlayerData(new Network_PlayerSimpleAction(Network_PlayerSimpleAction.Type.Respawn));
    }

    public void Damage(ITargetable attacker, Damage_Info damageInfo) {
        HealthDamage(damageInfo.player);
        Knockback(attacker.GetPosition(), .5f);
        Blood_Handler.SpawnBlood(GetPosition(), GetPosition() - attacker.GetPosition());
    }

    public void Damage(ITargetableObject attackerObject, Damage_Info damageInfo) {
        HealthDamage(damageInfo.player);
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
        Debug.LogError("PLAYER DAMAGED BY PLAYER! PLAYERCOMBO");
    }

    public List<GamepadButton> GetHealthButtonList() {
        return null;
    }

    // The player shows no health buttons to highlight.
    public void ShowHighlightHealthButtons() { }
    public void HideHighlightHealthButtons() { }

    #endregion

    #region Stun

    /// <summary>
    /// A stun lasts 1.15 s and no new one takes for 2.3 s from its start; none while dead or in a combo.
    /// </summary>
    public void GetStunned() {
        if (state != State.Normal || invulnerableTimer > 0f || Time.time < stunnedImmuneTimer) return;
        stunnedImmuneTimer = Time.time + 2.3f;
        stunnedTimer = 1.15f;
        state = State.Stunned;
        isMoving = false;
        comboButtonList = null;
        transform.Find("Stunned").gameObject.SetActive(true);
        unitAnimation.MovementDir(lastMovementVector, UnitAnimType.Idle);
        Multiplayer_Both.Send_PlayerData(new Network_PlayerSimpleAction(Network_PlayerSimpleAction.Type.StunStart));
    }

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
        return !dead;
    }

    public bool CanAddAttacker() {
        return attackerCount < 8;
    }

    public void AddAttacker() {
        attackerCount++;
    }

    public void RemAttacker() {
        attackerCount--;
    }

    public float GetMoveSpeed() {
        return isMoving ? movementSpeed : 0f;
    }

    public Vector3 GetMoveVector() {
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
        RaycastHit2D raycastHit = Physics2D.Raycast(GetPosition(), dir, distance, GameHandler.layerMaskPathBlockers);
        if (raycastHit.collider != null) {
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
        FullState = 8,
        Dash,
        Attack,
        AttackTarget,
        Combo,
        Damage,
        SimpleAction,
    }

    public interface Network_PlayerData {
        byte[] Save();
    }

    /// <summary>
    /// Position 0-3, movement direction 4-5, move block timer 6-9 (a float).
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
            List<byte> byteList = new List<byte>() { (byte)Network_PlayerData_Type.FullState };
            byteList.AddRange(MyUtils.Save_BytePos(position));
            byteList.AddRange(MyUtils.Save_ByteDir(movementVector));
            byteList.AddRange(System.BitConverter.GetBytes(attackBlockMoveTimer));
            return byteList.ToArray();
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
            return new byte[] { (byte)Network_PlayerData_Type.SimpleAction, (byte)type };
        }

        public static Network_PlayerSimpleAction Load(byte[] byteArr) {
            return new Network_PlayerSimpleAction((Type)byteArr[0]);
        }
    }

    #endregion

}
