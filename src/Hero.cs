/*
 * Runs one computer-controlled hero in the battle scene: it registers itself in a shared list,
 * builds its health bar, combo health buttons and angle cones, and each frame drives a state
 * machine that finds targets, walks to them, runs hero actions, stuns, dies and respawns. Orders
 * (patrol, defend, attack, follow) come from RequestOrder by map node type and team, and event
 * ticks replace them. Plain damage lowers health directly; button damage consumes a Hero_Health
 * sequence and removes a larger chunk when it empties. Init_Static must run before any Awake, and
 * SetHeroInfo must run before Start and Update, which both read heroInfo.
 */
using System.Collections.Generic;
using UnityEngine;
using CodeMonkey.Utils;
using System;
using myNameSpace;

public class Hero : MonoBehaviour, ICounterable, ITargetable, IFollowable {

	/// <summary>
	/// Shared registry of every hero that has woken; Awake adds to it and the static queries and
	/// unique-id lookup scan it in order. DestroySelf does not take a hero out, so each caller
	/// filters by IsDead where it matters.
	/// </summary>
	public static List<Hero> instanceList;
	
	
	/// <summary>
	/// Must run before the first hero's Awake, since Awake adds to this list. Calling it again
	/// drops every registered hero from the queries.
	/// </summary>
	public static void Init_Static()
	{
		instanceList = new List<Hero>();
	}
	
	/// <summary>
	/// A value type, so ActivateOrder stores a copy. Follow orders leave posList and capturePoint
	/// null, and castle or wilderness patrols leave capturePoint null; pos is the current
	/// destination, usually drawn at random from posList.
	/// </summary>
	public struct Order {
        public OrderBehaviour orderBehaviour;

        public CapturePoint capturePoint;

        public Vector3 pos;

        public List<Vector3> posList;
    }

    public enum OrderBehaviour {
        Patrol,
        Defend,
        Attack,
        Follow,
    }


    /// <summary>
    /// Dead is set by lethal damage and handled for exactly one frame in Update, which calls
    /// DestroySelf and moves on to Dead_Already, so teardown runs once; Dead_Already then idles
    /// until Respawn.
    /// </summary>
    private enum State {
		Wait,
		ForcedMovement,
		LookingForTarget,
		Chasing,
		Attacking,
		Stunned,
		Dead,
		Dead_Already,
        Retreating,
        PlayingAnimForced,

        Executing_Hero_Action,
    }

    private Overmap_Hero overmapHero;
	private IHeadquarters headquarters;

	/// <summary>
	/// Read through IsDead. Only DestroySelf sets it, so for the frame between lethal damage and
	/// the Dead case in Update the state is Dead while this is still false; the damage methods
	/// check both.
	/// </summary>
	public bool dead;
	private float waitTimer;
	private int health;
	private int healthMax;
	/// <summary>
	/// Counts down in UpdateTimers; each time it expires the hero gains one health point and the
	/// timer is raised by 2 seconds while retreating or 5 otherwise.
	/// </summary>
	private float healthRegenTimer;

	private float baseSpeed;

	private Vector3 spawnPos;
	private Vector3 retreatPos;

	private UnitSkeleton unitSkeleton;
	private UnitAnimation_Hero unitAnimation;

	private UnitWalker unitWalker;

	protected GameObject visualUnit_Stopped;
	protected Transform healthButtonsTrans;
	/// <summary>
	/// When set, every health button shows the combined X/Y sprite instead of the button it
	/// actually needs.
	/// </summary>
	private bool damagedByAnyHealthButton;
	private bool healthButtonsLayerOnEffectsCamera;
	private float attackTimer;
	private float stunnedTimer;
	private float roamTimer;

	private Hero_Action activeHeroAction;
	private List<Hero_Action> passiveHeroActionList;


	private Damage_Info damageInfo;


	public ITargetable target;

	private State state;


	private Hero_Health activeHeroHealth;
	/// <summary>
	/// Number of random X/Y buttons in each new Hero_Health sequence.
	/// </summary>
	private int heroHealthSize;
	/// <summary>
	/// Health removed when the player empties the button sequence or lands a Spike or Whirlwind
	/// combo; Flurry multiplies it.
	/// </summary>
	private int heroHealthAmountPerCombo;

	private Vector3 aimDir;
	private int aimAngle;

	/// <summary>
	/// Width in degrees of the cone, centred on invulnAimDir, from which the player's button
	/// attacks are rejected.
	/// </summary>
	private int angleInvuln;
	private Vector3 invulnAimDir;
	private Vector3 lastPlayerAttackDir;
	/// <summary>
	/// Counts down in UpdateTimers; at zero a new random cone is rolled. Successful hits and combos
	/// restart it from heroInfo.invulnAngleRefreshTimer.
	/// </summary>
	private float refreshHeroInvulnAngleTimer;

	private AudioSource soundFootsteps;

	private Transform invulnerableAngleTrans;

	private AngleMeshMaker invulnerableAngleMeshMaker;
	private Transform attackAngleTrans;
	private AngleMeshMaker attackAngleMeshMaker;

	private Transform dodgeAngleTrans;
	private int dodgeAngle;
	private int dodgeAngleAmount;

	private float idleTimer;
	private float wakeUpTimer;
	private float difficultyModifierAttackSpeed;
	private float difficultyModifierPerPhaseAttackSpeed;
	private float difficultyModifierVulnerableTimer;
	private float difficultyModifierPerPhaseVulnerableTimer;
	private float difficultyModifierFailAddition;
	private float minionAttackSpeed;

	private Squad playerSquad;
	private IFollowable followable;

	private Squad followerSquad;

	/// <summary>
	/// Counts down only while dead; respawnTimerMax is heroInfo.respawnTimer times
	/// respawnTimerMultiplier, and the multiplier grows with each death.
	/// </summary>
	private float respawnTimer;
	private float respawnTimerMax;
	private float respawnTimerMultiplier;
	
	private Order activeOrder;

	public Hero_Info heroInfo;

	/// <summary>
	/// Only set when a castle siege is active; RequestOrder_Castle reads it and may change it
	/// through a side-passage teleport.
	/// </summary>
	private GameState_CastleSiege.Location castleLocation;

	private ushort uniqueId;

	/// <summary>
	/// Runs before SetHeroInfo, so it only touches children and components and never heroInfo. The
	/// Body, InvulnerableAngle, AttackAngle, Attacking, Stunned and ActiveSkill children are looked
	/// up without null checks, so each must exist; VisualUnit_Stopped is optional at this point.
	/// </summary>
	private void Awake() {
		instanceList.Add(this);
		dead = false;
		unitSkeleton = transform.Find("Body").GetComponent<UnitSkeleton>();
		unitAnimation = transform.GetComponent<UnitAnimation_Hero>();
		unitWalker = transform.GetComponent<UnitWalker>();
		// Empty container for the health button sprites; SetupVisualHealthButtons fills it and
		// moves it above the hero.
		GameObject go = new GameObject();
		go.name = "HealthButtons";
		healthButtonsTrans = go.transform;
		healthButtonsTrans.parent = transform;
		healthButtonsTrans.localPosition = Vector3.zero;
		healthButtonsTrans.localScale = Vector3.one;
		if (transform.Find("VisualUnit_Stopped") != null) {
			visualUnit_Stopped = transform.Find("VisualUnit_Stopped").gameObject;
		}
		visualUnit_Stopped?.SetActive(false);


        invulnerableAngleTrans = transform.Find("InvulnerableAngle");
		invulnerableAngleMeshMaker = invulnerableAngleTrans.GetComponent<AngleMeshMaker>();
		invulnerableAngleTrans.gameObject.SetActive(false);

		attackAngleTrans = transform.Find("AttackAngle");
		attackAngleMeshMaker = attackAngleTrans.GetComponent<AngleMeshMaker>();
		attackAngleTrans.gameObject.SetActive(false);


        // A random start between 0 and 0.5 seconds keeps heroes spawned in the same frame from
        // reaching their first attack in step.
        attackTimer = UnityEngine.Random.Range(0f, 0.5f);
        stunnedTimer = 0f;
		state = State.LookingForTarget;
        transform.Find("Attacking").gameObject.SetActive(false);
		transform.Find("Stunned").gameObject.SetActive(false);

		transform.GetComponent<UnitAnimation_Hero>().hero = this;


		HideActiveSkill();

		respawnTimerMultiplier = 1f;

		// Event_Callback handles First_Tick and Time_Tick_10 for every hero registered under this
		// name.
		Event_Speaker.Add_Listener(Event_Callback, "Hero");
	}

	/// <summary>
	/// Called from SetHeroInfo once heroInfo is set. SetupStarterValues must come before
	/// SetupVisualHealthButtons, because it builds the activeHeroHealth that the buttons are drawn
	/// from; a new unique id is drawn on each call.
	/// </summary>
	public void MyAwake ()
	{
		healthMax = this.heroInfo.health;
		this.heroHealthSize = this.heroInfo.heroHealthSize;
		this.heroHealthAmountPerCombo = this.heroInfo.healthAmountPerCombo;
        
        // The bar width scales with max health: healthMax 40 gives an x scale of 5, healthMax 8
        // gives 1.
        transform.Find("HPBar").localScale = new Vector3(healthMax / 8f, transform.Find("HPBar").localScale.y);

        if (!IsEnemy())
		{
			transform.Find("HPBar").Find("HPBarIn").Find("HPBar").GetComponent<SpriteRenderer>().color = MyUtils.GetColor255(35, 172, 191, 255);
		}

        // Enemy heroes get the purple minimap marker and friendly heroes the cyan one.
        transform.Find("Minimap").GetComponent<SpriteRenderer>().material = IsEnemy() ? SpriteHolder.instance.m_Minimap_Purple : SpriteHolder.instance.m_Minimap_Cyan;

        SetupStarterValues();

        SetupVisualHealthButtons();

        SetCastleLocation();

        SetUniqueId(GameHandler.GetNextUniqueId_Hero());
	}

    /// <summary>
    /// Linear scan returning the first hero with the id, or null if none; dead heroes are still
    /// found.
    /// </summary>
    public static Hero GetInstanceWithUniqueId(ushort uniqueId)
    {
		foreach (Hero hero in instanceList)
		{
			if (hero.GetUniqueId() == uniqueId)
			{
				return hero;
			}
		}

		return null;
    }

    public void SetUniqueId(ushort uniqueId)
    {
		this.uniqueId = uniqueId;
    }

	public ushort GetUniqueId()
	{
		return uniqueId;
    }

    /// <summary>
    /// Outside an active castle siege, castleLocation keeps whatever value it had.
    /// </summary>
    private void SetCastleLocation()
    {
		if (GameState_CastleSiege.active) {
			castleLocation = GameState_CastleSiege.GetHeroStartingLocation(IsAttacking());
		}
    }

	public void ShowActiveSkill(Hero_ActionInfo.Type actionInfoType)
	{
		transform.Find("ActiveSkill").gameObject.SetActive(true);
		transform.Find("ActiveSkill").GetComponent<SpriteRenderer>().sprite = SpriteHolder.GetSprite(actionInfoType);
    }

	public void HideActiveSkill() {
		transform.Find("ActiveSkill").gameObject.SetActive(false);
    }

	public int GetSquadUnitMaxAmount() {
		return this.heroInfo.squadMaxUnitAmount;
    }

	/// <summary>
	/// Builds heroHealthSize buttons, each X or Y with even odds, because the integer Random.Range
	/// excludes its upper bound and yields 0 or 1; a size of 3 might give X, Y, Y. A fresh
	/// invulnerable cone is rolled along with each new sequence.
	/// </summary>
	private void SetupHeroHealth()
	{
		int amount = heroHealthSize;
		List<Player.GamepadButton> healthButtonList = new List<Player.GamepadButton>();
		for (int i = 0; i < amount; i++) {
			healthButtonList.Add(UnityEngine.Random.Range(0, 2) == 0 ? Player.GamepadButton.X : Player.GamepadButton.Y);
		}
		activeHeroHealth = new Hero_Health(healthButtonList);

        SetupHeroInvulnerableAngle();
	}

	private void SetupHeroInvulnerableAngle()
	{
		// Aims the cone along a random vector whose components lie between -1 and 1; the local
		// aimAngle hides the field of the same name.
		int aimAngle = MyUtils.GetAngleFromVector(new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f)));
		SetInvulnerableAngle(GetInvulnerableAngle(), aimAngle);
	}

	/// <summary>
	/// Centres a random spread on heroInfo.invulnAngle: with invulnAngle 90 and a random range of
	/// 40 it starts at 70 and adds Random.Range(0, 40), giving about 70 to 110 degrees after
	/// rounding.
	/// </summary>
	private int GetInvulnerableAngle()
	{
		return Mathf.RoundToInt(heroInfo.invulnAngle - (heroInfo.invulnAngleRandomRange / 2f) + UnityEngine.Random.Range(0, heroInfo.invulnAngleRandomRange));
	}

	private void ResetRefreshHeroInvulnAngleTimer()
	{
		this.refreshHeroInvulnAngleTimer = heroInfo.invulnAngleRefreshTimer;
    }

	/// <summary>
	/// Runs after Awake and after SetHeroInfo has been called, since RequestOrder reads heroInfo
	/// through IsEnemy. The first order is chosen here; later orders come from Event_Callback.
	/// </summary>
	private void Start()
	{
		unitSkeleton.Init(new Sprite_Tiles(), 1f);
		StopMoving();

		InputHandler.onChangeInput += OnChangeInput;

		ActivateOrder(RequestOrder());

		if (Combo_SuperSelf.IsActive() && IsEnemy())
		{
			// so the player can know which units belong to who when they combo:self
			ChangeLayerToEffectsCamera(true);
			ChangeHealthButtonsLayerToEffectsCamera(true);
			// SetHealthButtonsAsAny also swaps the existing button sprites right away through
			// OnChangeInput.
			SetHealthButtonsAsAny(true);
		}
		
		// Clears any leftover tint: full white body colour and a zero-alpha _Tint.
		transform.Find("Body").GetComponent<MeshRenderer>().material.color = new Color(1f, 1f, 1f, 1f);
		transform.Find("Body").GetComponent<MeshRenderer>().material.SetColor("_Tint", new Color(1f, 1f, 1f, 0f));
	}

	/// <summary>
	/// Shared by first setup and Respawn: full health, difficulty modifiers back to 1, a new
	/// respawn duration from the current multiplier, a random last-attack direction and a new
	/// button sequence with its cone.
	/// </summary>
	private void SetupStarterValues()
	{
		health = healthMax;
		difficultyModifierAttackSpeed = 1f;
		difficultyModifierVulnerableTimer = 1f;
		// With heroInfo.respawnTimer 10 and a multiplier grown to 1.6 after deaths, the next
		// respawn takes 16 seconds.
		respawnTimerMax = heroInfo.respawnTimer * respawnTimerMultiplier;
		respawnTimer = respawnTimerMax;

		lastPlayerAttackDir = new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f));

		SetupHeroHealth();
		UpdateHealthBar();
	}

	public void SetSpawnPosition(Vector3 spawnPos)
	{
		this.spawnPos = spawnPos;
	}

	/// <summary>
	/// The overmap hero receives the death and kill records in DestroySelf and AddKill; its
	/// heroInfo drives the whole setup.
	/// </summary>
	public void SetOvermapHero(Overmap_Hero overmapHero)
	{
		this.overmapHero = overmapHero;
		SetHeroInfo(overmapHero.heroInfo);
    }

	public Damage_Info GetDamageInfo()
	{
		return damageInfo;
    }

    /// <summary>
    /// Main setup entry. heroInfo is stored first because MyAwake, IsEnemy and the name colour all
    /// read it. It creates a paused footstep sound parented to the hero, which Update plays and
    /// pauses, and hooks that sound into the global footstep pause and resume callbacks.
    /// </summary>
    public void SetHeroInfo(Hero_Info heroInfo)
    {
		this.heroInfo = heroInfo;
		
		transform.Find("Body").GetComponent<MeshRenderer>().material.mainTexture = heroInfo.GetSkeletonSpriteSheet();

		if (!heroInfo.IsEnemy())
        {
			transform.Find("AttackAngle").GetComponent<MeshRenderer>().material = SpriteHolder.instance.m_AttackAngleFriendly;
		}

        headquarters = Headquarters.GetHeadquarters(IsEnemy());

        damageInfo = heroInfo.damageInfo;

        MyAwake();

        SetBaseSpeed(heroInfo.speed);

		// Walk animation speed follows movement speed: speed 70 gives a modifier of 1, speed 105
		// gives 1.5.
		unitAnimation.SetWalkFrameRateModModifier(this.heroInfo.speed / 70f);

		passiveHeroActionList = heroInfo.GetPassiveHeroActionList(this);

        soundFootsteps = Sound_Manager.PlaySound(Sound.Footsteps_Hero, GetPosition());
		soundFootsteps.transform.parent = transform;
		soundFootsteps.transform.localPosition = Vector3.zero;
		soundFootsteps.pitch = heroInfo.GetMovementSpeed_FootstepSoundPitch();
		soundFootsteps.Pause();
		// Shared by both closures so that resume only restarts footsteps that were playing when
		// the global pause happened. The closures stay subscribed after the hero is gone, so each
		// checks for a destroyed sound or hero, which Unity reports as null, and does nothing.
		bool footstepsWasPlaying = false;
		GameHandler.footstepsSoundPauseFunc += () =>
		{
			if (soundFootsteps == null || this == null)
			{
				return;
			}

			footstepsWasPlaying = soundFootsteps.isPlaying;
			if (footstepsWasPlaying)
			{
				soundFootsteps.Pause();
			}
		};
		GameHandler.footstepsSoundResumeFunc += () =>
		{
			if (soundFootsteps == null || this == null)
			{
				return;
			}

			if (footstepsWasPlaying)
			{
				footstepsWasPlaying = false;
				soundFootsteps.Play();
			}
		};

        transform.Find("HeroName").GetComponent<TextMesh>().text = heroInfo.GetName();
        if (IsEnemy())
        {
			transform.Find("HeroName").GetComponent<TextMesh>().color = MyUtils.GetColor255(255f, 137f, 137f, 255f);
		}
		else
		{
			transform.Find("HeroName").GetComponent<TextMesh>().color = MyUtils.GetColor255(156f, 193f, 255f, 255f);
		}
    }

    public void HideHeroName()
	{
		transform.Find("HeroName").gameObject.SetActive(false);
    }

    public void ShowHeroName()
	{
		transform.Find("HeroName").gameObject.SetActive(true);
	}


	/// <summary>
	/// Must run before health changes, since it compares current health with the healed value. With
	/// healthMax 10, health 4 and a heal of 3, the bar goes from 0.4 to 0.7; the width comes out as
	/// -0.3, mirroring the sprite, and the centre -0.5 + 0.7 - 0.15 = 0.05 covers the span from 0.4
	/// to 0.7.
	/// </summary>
	void FlashHealthBarHeal(int healAmount)
	{
		int healthAfterHeal = health + healAmount;
		if (healthAfterHeal > healthMax)
		{
			healthAfterHeal = healthMax;
		}
		float healthPreviousPercent = health * 1f / healthMax;
		float healthPercent = healthAfterHeal * 1f / healthMax;
		float beforeHealthPercent = healthPreviousPercent - healthPercent;
		MyUtils.CreateSpriteFadeOut(transform.Find("HPBar"), new Vector3(beforeHealthPercent, 1.2f), new Vector3(-0.5f + healthPercent + beforeHealthPercent / 2f, 0), SpriteHolder.instance.s_White, 10160, new Color(0, 1, 0), 0.5f);
	}

	/// <summary>
	/// Must run before health drops. With healthMax 10, health 7 and damage 3, the white flash has
	/// width 0.3 and centre -0.5 + 0.4 + 0.15 = 0.05, covering the lost span 0.4 to 0.7 of a bar
	/// running from -0.5 to 0.5; overkill is clamped at zero health.
	/// </summary>
	void FlashHealthBarDamage(int damage)
	{
        int healthAfterDamage = Mathf.Max(0, health - damage);
        float healthPreviousPercent = health * 1f / healthMax;
        float healthPercent = healthAfterDamage * 1f / healthMax;
        float beforeHealthPercent = healthPreviousPercent - healthPercent;

        MyUtils.CreateSpriteFadeOut(transform.Find("HPBar"), new Vector3(beforeHealthPercent, 1.2f), new Vector3(-0.5f + healthPercent + beforeHealthPercent / 2f, 0f), SpriteHolder.instance.s_White, 10160, new Color(1, 1, 1), 0.5f);
    }

	void UpdateHealthBar()
	{
		// The inner bar's x scale is the health fraction, so 6 of 10 health shows 0.6 of the bar.
		transform.Find("HPBar").Find("HPBarIn").localScale = new Vector3(health * 1f / healthMax, 1f);
	}

	/// <summary>
	/// These three multicast delegates are rebuilt by each SetupVisualHealthButtons with one
	/// closure per button, so they always act on the current button objects only.
	/// </summary>
	MyUtils.DelVoid singleOnChangeInput;
	MyUtils.DelVoid showHealthButtonHighlights;
	MyUtils.DelVoid hideHealthButtonHighlights;
	/// <summary>
	/// Remembered so a rebuilt row shows or hides its highlights the same way as the old one.
	/// </summary>
	bool bHealthButtonHighlightsVisible;
	void OnChangeInput()
	{
		singleOnChangeInput?.Invoke();
	}

	/// <summary>
	/// Only enemy heroes show health buttons; for friendly heroes nothing is built or cleared.
	/// </summary>
	void SetupVisualHealthButtons()
	{
		if (!IsEnemy())
		{
			return;
		}
		SetupVisualHealthButtons(activeHeroHealth.healthButtonsTotal, activeHeroHealth.GetHealthButtonsAlpha());
	}

	/// <summary>
	/// Rebuilds the button row from scratch: old children are destroyed, and each button becomes a
	/// sprite spaced 6 units apart with its alpha from buttonsAlpha, which must have at least as
	/// many entries as healthButtons. Fully opaque buttons also get a highlight behind them. A null
	/// list is treated as empty, which clears the row.
	/// </summary>
	protected void SetupVisualHealthButtons(List<Player.GamepadButton> healthButtons, float[] buttonsAlpha)
	{
		if (healthButtons == null)
		{
			healthButtons = new List<Player.GamepadButton>();
		}

        MyUtils.DestroyChildren(healthButtonsTrans);
		int healthButtonId = 0;
		float healthButtonSize = 5f;

		// Reset before the loop so closures from the previous row do not pile up alongside the new
		// ones.
		singleOnChangeInput = null;

		showHealthButtonHighlights = null;
		hideHealthButtonHighlights = null;

		foreach (Player.GamepadButton healthButton in healthButtons)
		{
			InputHandler.ButtonAction inputButton;

			GameObject goHealthBtn = new GameObject("HealthButton", typeof(SpriteRenderer));
			goHealthBtn.transform.parent = healthButtonsTrans;
			goHealthBtn.transform.localScale = new Vector3(healthButtonSize, healthButtonSize);
			goHealthBtn.transform.localPosition = new Vector3(healthButtonId * (healthButtonSize + 1f), 0, 0);
			var spriteRenderer = goHealthBtn.GetComponent<SpriteRenderer>();

            SpriteRenderer highlightSpriteRenderer = null;
            // Only buttons at alpha 1 or more get a highlight; fainter buttons have no highlight
            // and no show/hide closure.
            if (buttonsAlpha[healthButtonId] >= 1f)
			{
				GameObject goHighlight = new GameObject("Highlight", typeof(SpriteRenderer));
                goHighlight.transform.parent = goHealthBtn.transform;
				goHighlight.transform.localScale = new Vector3(1.3f, 1.3f);
				goHighlight.transform.localPosition = Vector3.zero;
                highlightSpriteRenderer = goHighlight.GetComponent<SpriteRenderer>();
                highlightSpriteRenderer.sprite = InputHandler.IsActiveInput_Gamepad() ? SpriteHolder.instance.s_Circle : SpriteHolder.instance.s_KeyboardSquare;
                highlightSpriteRenderer.sortingOrder = 10140;

				// Showing a highlight raises it to 10240 and its button to 10250, above the
				// default 10140 and 10150, keeping the button drawn over its highlight; the null
				// check covers highlight objects already destroyed.
				showHealthButtonHighlights += () => {
                    if (goHighlight != null)
                    {
                        goHighlight.SetActive(true);
                        highlightSpriteRenderer.sortingOrder = 10240;
						spriteRenderer.sortingOrder = 10250;
                    }
                };
				hideHealthButtonHighlights += () => {
                    if (goHighlight != null)
					{
						goHighlight.SetActive(false);
					}
                };
            }
			
			// Any button value not listed falls through to default and shows the X attack sprite.
			switch (healthButton) {
				default:
				case Player.GamepadButton.X: inputButton = InputHandler.ButtonAction.Attack_X; break;
				case Player.GamepadButton.Y: inputButton = InputHandler.ButtonAction.Attack_Y; break;
				case Player.GamepadButton.A: inputButton = InputHandler.ButtonAction.Dash; break;
				case Player.GamepadButton.B: inputButton = InputHandler.ButtonAction.Counter; break;
			}

			// Re-picks the sprite when the active input device changes, because button sprites
			// differ between gamepad and keyboard.
			singleOnChangeInput += () => {
				if (spriteRenderer != null)
				{
					if (damagedByAnyHealthButton) {
						spriteRenderer.sprite = InputHandler.IsActiveInput_Gamepad() ? SpriteHolder.instance.s_GamepadButton_XY : SpriteHolder.instance.keyboardXY;
					} else {
						spriteRenderer.sprite = InputHandler.GetSprite(inputButton);
					}
				}

				if (highlightSpriteRenderer != null) {
					highlightSpriteRenderer.sprite = InputHandler.IsActiveInput_Gamepad() ? SpriteHolder.instance.s_Circle : SpriteHolder.instance.s_KeyboardSquare;
				}
			};

			if (damagedByAnyHealthButton)
			{
				spriteRenderer.sprite = InputHandler.IsActiveInput_Gamepad() ? SpriteHolder.instance.s_GamepadButton_XY : SpriteHolder.instance.keyboardXY;
			}
			else
			{
				spriteRenderer.sprite = InputHandler.GetSprite(inputButton);
			}
			
			spriteRenderer.color = new Color(1f, 1f, 1f, buttonsAlpha[healthButtonId]);
			spriteRenderer.sortingOrder = 10150;

			healthButtonId++;
		}

		// New children start on the default layer, so the effects-camera layer has to be applied
		// again after each rebuild.
		if (healthButtonsLayerOnEffectsCamera)
		{
			ChangeHealthButtonsLayerToEffectsCamera(healthButtonsLayerOnEffectsCamera);
		}

        if (bHealthButtonHighlightsVisible)
		{
			ShowHighlightHealthButtons();
		}
		else
		{
			HideHighlightHealthButtons();
		}

		
		// Centres the row over the hero and lifts it 12 units. Four buttons end with
		// healthButtonId 4, so the row shifts by -(3 * 6) / 2 = -9 and the buttons sit at -9, -3,
		// 3 and 9; an empty row ends up at +3.
		healthButtonsTrans.localPosition = new Vector3(-((healthButtonId - 1) * (healthButtonSize + 1f)) / 2f, 12f);
	}

	/// <summary>
	/// Flashes red over the first fully opaque button in child order, which matches the list order;
	/// the break limits it to that one button.
	/// </summary>
	protected void FlashWrongHealthButton()
	{
		foreach (Transform child in healthButtonsTrans)
		{
			if (child.GetComponent<SpriteRenderer>().color.a >= 1f)
			{
                GameObject goFlash = new GameObject("HealthButton_Flash", typeof(SpriteRenderer));
                goFlash.transform.parent = child;
                goFlash.transform.localScale = new Vector3(1.5f, 1.5f);
                goFlash.transform.localPosition = Vector3.zero;
                var spriteRenderer = goFlash.GetComponent<SpriteRenderer>();
                spriteRenderer.sprite = SpriteHolder.instance.s_White;
                spriteRenderer.sortingOrder = 10245;

				Color colorFlash = new Color(1f, 0f, 0f, 1f);

				FunctionUpdater.NewFunc(() =>
				{
					if (goFlash == null) {
						return true;
					}

					// Alpha falls by 4 per second, so the flash lasts about 0.25 seconds before
					// the object is destroyed; returning true ends the updater.
					colorFlash.a -= 4f * Time.deltaTime;
					spriteRenderer.color = colorFlash;

					if (colorFlash.a <= 0f)
					{
						Destroy(goFlash);
						return true;
					}

					return false;
				});
                break;
			}
        }
    }

	/// <summary>
	/// Every button gets alpha 1 and therefore a highlight; DestroySelf passes null here to empty
	/// the row.
	/// </summary>
	protected void SetupVisualHealthButtons(List<Player.GamepadButton> healthButtons) {
		// only call this if the healthbuttons are still visible but the whole list is not for some reason
        if (healthButtons == null)
		{
			healthButtons = new List<Player.GamepadButton>();
		}
		List<float> visualHealthButtonAlphaList = new List<float>();
		foreach (Player.GamepadButton healthButton in healthButtons)
		{
			visualHealthButtonAlphaList.Add(1f);
		}
		SetupVisualHealthButtons(healthButtons, visualHealthButtonAlphaList.ToArray());
	}

	/// <summary>
	/// Stores the choice first so later rebuilds keep it, then applies it to the current
	/// highlights.
	/// </summary>
	public void ShowHighlightHealthButtons()
	{
		bHealthButtonHighlightsVisible = true;
		showHealthButtonHighlights?.Invoke();
    }

    public void HideHighlightHealthButtons()
	{
		bHealthButtonHighlightsVisible = false;
		hideHealthButtonHighlights?.Invoke();
    }


    /// <summary>
    /// Looks within 130 units for an opposing unit first and only then for a building, passing
    /// !IsEnemy() to the building search and skipping ignore. A found target gets AddAttacker, so
    /// whoever later drops it must call RemAttacker.
    /// </summary>
    ITargetable FindTarget(ITargetable ignore = null)
	{
		ITargetable target = null;
		if (target == null)
		{
			if (IsEnemy())
			{
				target = Unit.GetFriendlyTarget(transform.position, 130, ignore);
			}
			else
			{
				target = Unit.GetEnemyTarget(transform.position, 130, ignore);
			}
		}
		if (target == null)
		{
			target = Building.GetTarget(GetPosition(), 130, !IsEnemy(), ignore);
		}
        target?.AddAttacker();

		return target;
	}

	/// <summary>
	/// Does nothing unless this hero has the ArrowDeflect passive; called in most active states
	/// each frame.
	/// </summary>
	void TryDeflectArrows()
	{
		Hero_Action passiveHeroAction = TryGetPassiveHeroAction(Hero_ActionInfo.Type.Passive_ArrowDeflect);
		if (passiveHeroAction != null)
		{
			(passiveHeroAction as Hero_Action_Passive_ArrowDeflect).TryDeflectArrows();
		}
	}

	/// <summary>
	/// Health as a fraction of max: 3 of 10 gives 0.3.
	/// </summary>
	float GetHealthPercent()
	{
		return health * 1f / healthMax;
    }
	
	/// <summary>
	/// Called from UpdateTimers once the respawn countdown runs out. It moves the hero back to
	/// spawnPos, clears the attacker count and dead flag, rebuilds health, buttons and cone,
	/// restores the scale zeroed in the Dead state and looks for targets again.
	/// </summary>
	void Respawn()
	{
		transform.position = spawnPos;
		attackerCount = 0;
		dead = false;

		SetupStarterValues();

		SetupVisualHealthButtons();

		state = State.LookingForTarget;

		transform.localScale = new Vector3(1f, 1f, 1f);

		SetCastleLocation();
    }

	bool IsRetreating()
	{
		return state == State.Retreating;
    }

	/// <summary>
	/// Heads for the closest capture point of the hero's own headquarters. That list must hold at
	/// least one point, since the final line reads the chosen point.
	/// </summary>
	void StartRetreating()
	{
		state = State.Retreating;
		List<CapturePoint> capturePointList = headquarters.GetCapturePointList();
		CapturePoint closestCapturePoint = null;
		foreach (CapturePoint capturePoint in capturePointList)
		{
			if (closestCapturePoint == null)
			{
				closestCapturePoint = capturePoint;
			}
			else if (Vector3.Distance(GetPosition(), capturePoint.GetPosition()) < Vector3.Distance(GetPosition(), closestCapturePoint.GetPosition()))
			{
				closestCapturePoint = capturePoint;
			}
		}
		retreatPos = closestCapturePoint.GetPosition();
	}

	/// <summary>
	/// True below 30 percent: 2 of 10 health gives 0.2 and qualifies.
	/// </summary>
	bool ShouldRetreat()
	{
		return GetHealthPercent() < 0.3f;
    }

	/// <summary>
	/// Needs over 80 percent health, and either no follower squad or over 80 percent of it within
	/// 100 units of the hero.
	/// </summary>
	bool CanStopRetreating()
	{
		return GetHealthPercent() > 0.8f && (followerSquad == null || followerSquad.GetUnitRatioAtPosition(GetPosition(), 100f) > 0.8f);
	}

	/// <summary>
	/// Only reacts when an opposing unit is within 130 units. It ignores capture points within 50
	/// units, which includes the one the hero stands at, and retreats to the nearest of the rest;
	/// with one or no capture points it stays put.
	/// </summary>
	void TryShouldRetreatFurther()
	{
		ITargetable enemyTarget;
		if (IsEnemy())
		{
			enemyTarget = Unit.GetFriendlyTarget(GetPosition(), 130f, null);
		}
		else
		{
			enemyTarget = Unit.GetEnemyTarget(GetPosition(), 130f);
		}

		if (enemyTarget != null)
		{
			List<CapturePoint> capturePointList = headquarters.GetCapturePointList();
			if (capturePointList.Count <= 1)
			{
				return;
			}
			CapturePoint closestCapturePoint = null;
			foreach (CapturePoint capturePoint in capturePointList)
			{
				if (Vector3.Distance(GetPosition(), capturePoint.GetPosition()) < 50f)
				{
					continue;
				}

				if (closestCapturePoint == null)
				{
					closestCapturePoint = capturePoint;
				}
				else if (Vector3.Distance(GetPosition(), capturePoint.GetPosition()) < Vector3.Distance(GetPosition(), closestCapturePoint.GetPosition()))
				{
					closestCapturePoint = capturePoint;
				}
			}
			retreatPos = closestCapturePoint.GetPosition();
		}
	}

	/// <summary>
	/// Attackers patrol to a random attacker move-to point. Defenders whose castleLocation differs
	/// from the siege area first try the side-passage teleport, which may update castleLocation by
	/// ref. When the siege state is neither Outside nor Courtyard, the returned order keeps its
	/// defaults: Patrol, a zero pos and no posList.
	/// </summary>
	Order RequestOrder_Castle()
	{
        Order order = new Order();
        if (IsAttacking())
        {
            order.orderBehaviour = OrderBehaviour.Patrol;
            order.posList = GameState_CastleSiege.GetAttackerMoveToList();
            order.pos = order.posList[UnityEngine.Random.Range(0, order.posList.Count)];
        }
        else
        {
            // defending team
            switch (GameState_CastleSiege.state)
            {
                case GameState_CastleSiege.State.Outside:
                    switch (castleLocation)
                    {
                        case GameState_CastleSiege.Location.ThroneRoom:
                        case GameState_CastleSiege.Location.Courtyard:
                            // agreed to go through the side passage to Courtyard or ThroneRoom
                            GameState_CastleSiege.TryTeleportHeroThroughSidePassage(ref castleLocation, this);
                            break;
                    }
                    break;
                case GameState_CastleSiege.State.Courtyard:
                    switch (castleLocation)
                    {
                        case GameState_CastleSiege.Location.Outside:
                            // agreed to go through the side passage to Outside
                            GameState_CastleSiege.TryTeleportHeroThroughSidePassage(ref castleLocation, this);
                            break;
                    }
                    break;
            }

            // Reads castleLocation after the possible teleport: a hero still on the wrong side
            // walks to its side-passage position, otherwise it patrols the defender points of its
            // own location.
            switch (GameState_CastleSiege.state)
            {
                case GameState_CastleSiege.State.Outside:
                    switch (castleLocation)
                    {
                        case GameState_CastleSiege.Location.ThroneRoom:
                        case GameState_CastleSiege.Location.Courtyard:
                            order.orderBehaviour = OrderBehaviour.Patrol;
                            order.pos = GameState_CastleSiege.GetHeroSidePassagePosition(castleLocation);
                            break;
                        default:
                            order.orderBehaviour = OrderBehaviour.Patrol;
                            order.posList = GameState_CastleSiege.GetDefenderMoveToList(castleLocation);
                            order.pos = order.posList[UnityEngine.Random.Range(0, order.posList.Count)];
                            break;
                    }
                    break;
                case GameState_CastleSiege.State.Courtyard:
                    switch (castleLocation)
                    {
                        case GameState_CastleSiege.Location.Outside:
                            order.orderBehaviour = OrderBehaviour.Patrol;
                            order.pos = GameState_CastleSiege.GetHeroSidePassagePosition(castleLocation);
                            break;
                        default:
                            order.orderBehaviour = OrderBehaviour.Patrol;
                            order.posList = GameState_CastleSiege.GetDefenderMoveToList(castleLocation);
                            order.pos = order.posList[UnityEngine.Random.Range(0, order.posList.Count)];
                            break;
                    }
                    break;
            }
        }

        return order;
    }

	/// <summary>
	/// Friendly heroes follow, except on Wilderness and Convoy nodes, where they patrol roam
	/// points, and on Castle nodes. Each random pick from a posList uses the integer Random.Range,
	/// so any index can come up, and the list must not be empty.
	/// </summary>
	Order RequestOrder()
	{
		Order order = new Order();
		if (!IsEnemy())
		{
			switch (GameHandler.overmapNode.type)
			{
				default:
					order.orderBehaviour = OrderBehaviour.Follow;
				break;
				case OvermapNode.Type.Wilderness:
				case OvermapNode.Type.Convoy:
					order.orderBehaviour = OrderBehaviour.Patrol;
					order.posList = headquarters.GetWildernessRoamPositionList();
					order.pos = order.posList[UnityEngine.Random.Range(0, order.posList.Count)];
				break;
				case OvermapNode.Type.Castle:
					order = RequestOrder_Castle();
				break;
			}
		}
		else
		{ // enemy hero
			switch (GameHandler.overmapNode.type)
			{
				default:
					// go attack enemy capture point?
					List<CapturePoint> capturePointList = CapturePoint.instanceList;
					List<CapturePoint> enemyCapturePointList = new List<CapturePoint>();
					foreach (CapturePoint capturePoint in capturePointList)
					{
						if (capturePoint.IsEnemy() != IsEnemy())
						{
							enemyCapturePointList.Add(capturePoint);
						}
					}
					if (enemyCapturePointList.Count > 0)
					{ // enemy capture point to take
						CapturePoint closestEnemyCapturePoint = null;
						foreach (CapturePoint enemyCapturePoint in enemyCapturePointList)
						{
							if (closestEnemyCapturePoint == null)
							{
								closestEnemyCapturePoint = enemyCapturePoint;
							}
							else if (Vector3.Distance(GetPosition(), enemyCapturePoint.GetPosition()) < Vector3.Distance(GetPosition(), closestEnemyCapturePoint.GetPosition()))
							{
								closestEnemyCapturePoint = enemyCapturePoint;
							}
						}
						order.orderBehaviour = OrderBehaviour.Attack;
						order.capturePoint = closestEnemyCapturePoint;
						order.posList = order.capturePoint.roamPositions;
						order.pos = order.posList[UnityEngine.Random.Range(0, order.posList.Count)];
						return order;
					}


					// go defend friendly capture point that needs defending?
					capturePointList = headquarters.GetCapturePointList();
					List<CapturePoint> needsDefendingCapturePointList = new List<CapturePoint>();
					foreach (CapturePoint capturePoint in capturePointList)
					{
						if (capturePoint.NeedsDefending())
						{
							needsDefendingCapturePointList.Add(capturePoint);
						}
					}
					if (needsDefendingCapturePointList.Count > 0)
					{ // friendly capture point that needs defending
						CapturePoint closestNeedsDefendingCapturePoint = null;
						foreach (CapturePoint needsDefendingCapturePoint in needsDefendingCapturePointList)
						{
							if (closestNeedsDefendingCapturePoint == null)
							{
								closestNeedsDefendingCapturePoint = needsDefendingCapturePoint;
							}
							else if (Vector3.Distance(GetPosition(), needsDefendingCapturePoint.GetPosition()) < Vector3.Distance(GetPosition(), closestNeedsDefendingCapturePoint.GetPosition()))
							{
								closestNeedsDefendingCapturePoint = needsDefendingCapturePoint;
							}
						}
						order.orderBehaviour = OrderBehaviour.Defend;
						order.capturePoint = closestNeedsDefendingCapturePoint;
						order.posList = order.capturePoint.roamPositions;
						order.pos = order.posList[UnityEngine.Random.Range(0, order.posList.Count)];
						return order;
					}

					// just idle then in a random capture point
					order.orderBehaviour = OrderBehaviour.Patrol;
					capturePointList = headquarters.GetCapturePointList();
					if (capturePointList.Count > 0)
					{
						order.capturePoint = capturePointList[UnityEngine.Random.Range(0, capturePointList.Count)];
						order.posList = order.capturePoint.roamPositions;
						order.pos = order.posList[UnityEngine.Random.Range(0, order.posList.Count)];
					}
					break;
				case OvermapNode.Type.Castle:
					order = RequestOrder_Castle();
				break;
				// The Outpost and Village branches use the same rules: the attacking side goes to
				// the nearest opposing point or idles at the opposing headquarters, and the
				// defending side holds its nearest own point.
				case OvermapNode.Type.Outpost:
					List<CapturePoint> capturePointList2 = CapturePoint.instanceList;
					List<CapturePoint> enemyCapturePointList2 = new List<CapturePoint>();
					List<CapturePoint> friendlyCapturePointList2 = new List<CapturePoint>();
					List<CapturePoint> needsDefendingCapturePointList2 = new List<CapturePoint>();
					foreach (CapturePoint capturePoint in capturePointList2) {
						if (capturePoint.IsEnemy() != IsEnemy())
						{
							enemyCapturePointList2.Add(capturePoint);
						} else {
							friendlyCapturePointList2.Add(capturePoint);
                            if (capturePoint.NeedsDefending())
                            {
                                needsDefendingCapturePointList2.Add(capturePoint);
                            }
                        }
					}

					if (IsAttacking())
					{
						// attack the enemy capture point
						if (enemyCapturePointList2.Count > 0)
						{ // enemy capture point to take
							CapturePoint closestEnemyCapturePoint = null;
							foreach (CapturePoint enemyCapturePoint in enemyCapturePointList2)
							{
								if (closestEnemyCapturePoint == null)
								{
									closestEnemyCapturePoint = enemyCapturePoint;
								}
								else if (Vector3.Distance(GetPosition(), enemyCapturePoint.GetPosition()) < Vector3.Distance(GetPosition(), closestEnemyCapturePoint.GetPosition()))
								{
									closestEnemyCapturePoint = enemyCapturePoint;
								}
							}
							order.orderBehaviour = OrderBehaviour.Attack;
							order.capturePoint = closestEnemyCapturePoint;
							order.posList = order.capturePoint.roamPositions;
							order.pos = order.posList[UnityEngine.Random.Range(0, order.posList.Count)];
						} else { // no enemy capture point to take, idle then at their side
							IHeadquarters enemyHeadquarters = Headquarters.GetHeadquarters(!this.IsEnemy());
							order.orderBehaviour = OrderBehaviour.Patrol;
							order.posList = enemyHeadquarters.GetIdlePositionList();
							order.pos = order.posList[UnityEngine.Random.Range(0, order.posList.Count)];
						}
					} else {
						// defend the closest friendly capture point
						if (friendlyCapturePointList2.Count > 0)
						{
							CapturePoint closestFriendlyCapturePoint = null;
							foreach (CapturePoint friendlyCapturePoint in friendlyCapturePointList2)
							{
								if (closestFriendlyCapturePoint == null)
								{
									closestFriendlyCapturePoint = friendlyCapturePoint;
								}
								else if (Vector3.Distance(GetPosition(), friendlyCapturePoint.GetPosition()) < Vector3.Distance(GetPosition(), closestFriendlyCapturePoint.GetPosition()))
								{
									closestFriendlyCapturePoint = friendlyCapturePoint;
								}
							}
							order.orderBehaviour = OrderBehaviour.Defend;
							order.capturePoint = closestFriendlyCapturePoint;
							order.posList = order.capturePoint.roamPositions;
							order.pos = order.posList[UnityEngine.Random.Range(0, order.posList.Count)];
						}
						else { // no friendly capture point to defend!, just patrol around
							order.orderBehaviour = OrderBehaviour.Patrol;
							// Picks from every capture point of either team, so a defender with
							// none of its own patrols an opposing one.
							order.capturePoint = capturePointList2[UnityEngine.Random.Range(0, capturePointList2.Count)];
							order.posList = order.capturePoint.roamPositions;
							order.pos = order.posList[UnityEngine.Random.Range(0, order.posList.Count)];
						}
					}
					break;
					case OvermapNode.Type.Village:
					List<CapturePoint> capturePointList3 = CapturePoint.instanceList;
					List<CapturePoint> enemyCapturePointList3 = new List<CapturePoint>();
					List<CapturePoint> friendlyCapturePointList3 = new List<CapturePoint>();
					List<CapturePoint> needsDefendingCapturePointList3 = new List<CapturePoint>();
					foreach (CapturePoint capturePoint in capturePointList3) {
						if (capturePoint.IsEnemy() != IsEnemy())
						{
							enemyCapturePointList3.Add(capturePoint);
						}
						else
						{
							friendlyCapturePointList3.Add(capturePoint);
							if (capturePoint.NeedsDefending())
							{
								needsDefendingCapturePointList3.Add(capturePoint);
							}
						}
					}

					if (IsAttacking())
					{
						// attack the enemy capture point
						if (enemyCapturePointList3.Count > 0)
						{
							// enemy capture point to take
							CapturePoint closestEnemyCapturePoint = null;
							foreach (CapturePoint enemyCapturePoint in enemyCapturePointList3)
							{
								if (closestEnemyCapturePoint == null)
								{
									closestEnemyCapturePoint = enemyCapturePoint;
								}
								else if (Vector3.Distance(GetPosition(), enemyCapturePoint.GetPosition()) < Vector3.Distance(GetPosition(), closestEnemyCapturePoint.GetPosition()))
								{
									closestEnemyCapturePoint = enemyCapturePoint;
								}
							}
							order.orderBehaviour = OrderBehaviour.Attack;
							order.capturePoint = closestEnemyCapturePoint;
							order.posList = order.capturePoint.roamPositions;
							order.pos = order.posList[UnityEngine.Random.Range(0, order.posList.Count)];
						}
						else
						{
							// no enemy capture point to take, idle then at their side
							IHeadquarters enemyHeadquarters = Headquarters.GetHeadquarters(!this.IsEnemy());
							order.orderBehaviour = OrderBehaviour.Patrol;
							order.posList = enemyHeadquarters.GetIdlePositionList();
							order.pos = order.posList[UnityEngine.Random.Range(0, order.posList.Count)];
						}
					}
					else
					{
						// defend the closest friendly capture point
						if (friendlyCapturePointList3.Count > 0)
						{
							CapturePoint closestFriendlyCapturePoint = null;
							foreach (CapturePoint friendlyCapturePoint in friendlyCapturePointList3)
							{
								if (closestFriendlyCapturePoint == null)
								{
									closestFriendlyCapturePoint = friendlyCapturePoint;
								}
								else if (Vector3.Distance(GetPosition(), friendlyCapturePoint.GetPosition()) < Vector3.Distance(GetPosition(), closestFriendlyCapturePoint.GetPosition()))
								{
									closestFriendlyCapturePoint = friendlyCapturePoint;
								}
							}
							order.orderBehaviour = OrderBehaviour.Defend;
							order.capturePoint = closestFriendlyCapturePoint;
							order.posList = order.capturePoint.roamPositions;
							order.pos = order.posList[UnityEngine.Random.Range(0, order.posList.Count)];
						}
						else
						{
							// no friendly capture point to defend!, just patrol around
							order.orderBehaviour = OrderBehaviour.Patrol;
							order.capturePoint = capturePointList3[UnityEngine.Random.Range(0, capturePointList3.Count)];
							order.posList = order.capturePoint.roamPositions;
							order.pos = order.posList[UnityEngine.Random.Range(0, order.posList.Count)];
						}
					}
					break;
				case OvermapNode.Type.Wilderness:
				case OvermapNode.Type.Convoy:
					order.orderBehaviour = OrderBehaviour.Patrol;
					order.posList = headquarters.GetWildernessRoamPositionList();
					order.pos = order.posList[UnityEngine.Random.Range(0, order.posList.Count)];
				
				break;
			}
		}
		return order;
	}

	/// <summary>
	/// First_Tick places defending heroes, and their follower squads, straight onto their order
	/// position on Village, Outpost and Convoy nodes. Time_Tick_10 re-checks the order of living
	/// heroes still looking for targets.
	/// </summary>
	void Event_Callback(Event_Trigger trigger, object obj)
	{
		switch (trigger)
		{
			case Event_Trigger.First_Tick:
				if (GameHandler.overmapNode.IsDefending(this.IsEnemy()))
				{
					switch (GameHandler.overmapNode.type)
					{
						case OvermapNode.Type.Village:
						case OvermapNode.Type.Outpost:
						case OvermapNode.Type.Convoy:
                            TeleportBehaviourType();
                            if (this.followerSquad != null)
                            {
                                this.followerSquad.TeleportToBehaviourPosition();
                            }
							break;
					}
				}
            break;
            case Event_Trigger.Time_Tick_10:
				if (state == State.LookingForTarget)
				{
                    if (CanRequestNewOrder())
					{
						// With no follower squad the ratio counts as fully gathered, so squadless
						// patrols are renewed on every tick.
						float ratioAtPosition = followerSquad == null ? 1f : followerSquad.GetUnitRatioAtPosition(GetPosition(), 100f);
						switch (activeOrder.orderBehaviour)
                        {
                            case OrderBehaviour.Follow:
								break;
                            case OrderBehaviour.Patrol:
                                if (ratioAtPosition >= 0.8f)
                                {
                                    ActivateOrder(RequestOrder());
                                }
                                break;
                            case OrderBehaviour.Defend:
								// Defend and Attack orders from RequestOrder always carry a
								// capture point, which these checks read. A defended point is
								// dropped once it belongs to the other team and no longer needs
								// defending; an attacked point is dropped once it belongs to the
								// hero's own team.
								if (activeOrder.capturePoint.IsEnemy() != IsEnemy() && !activeOrder.capturePoint.NeedsDefending())
								{
									ActivateOrder(RequestOrder());
								}
								break;
                            case OrderBehaviour.Attack:
								if (activeOrder.capturePoint.IsEnemy() == IsEnemy())
								{
									ActivateOrder(RequestOrder());
								}
								break;
						}
					}
				}
            break;
			case Event_Trigger.CapturePointTaken:
				break;
		}
    }

	bool CanRequestNewOrder()
	{
		return !IsDead();
    }

    void ActivateOrder(Hero.Order order)
	{
		activeOrder = order;
    }

	bool IsAttacking()
	{
		// The node decides which team attacks and which defends; this asks from the hero's own
		// team's side.
		return GameHandler.overmapNode.IsAttacking(this.IsEnemy());
    }

	bool IsDefending()
	{
		return GameHandler.overmapNode.IsDefending(this.IsEnemy());
    }

	/// <summary>
	/// Only the "MovingAwayFromBuilding" key ends forced movement; any other string is ignored.
	/// </summary>
	void ArrivedAtForceMoveTo(string str) {
		switch (str) {
			case "MovingAwayFromBuilding":
				state = State.LookingForTarget; 
			break;
		}
    }

	/// <summary>
	/// In ForcedMovement, Update only plays the walk animation in the last move direction;
	/// ArrivedAtForceMoveTo or a stun leaves the state.
	/// </summary>
	public void ForceMoveTo(Vector3 pos, string str)
	{
		state = State.ForcedMovement;
		
    }

    /// <summary>
    /// Update counts waitTimer down and then resumes looking for targets; a zero or negative time
    /// ends the wait on the next frame.
    /// </summary>
    public void Wait(float waitTime)
	{
		waitTimer = waitTime;
		state = State.Wait;
		StopMoving();
    }

    public void SetFollowerSquad(Squad squad)
    {
        this.followerSquad = squad;
    }

    public void SetPlayerSquad(Squad squad)
	{
		this.playerSquad = squad;
    }

	public void SetFollowable(IFollowable followable)
	{
		this.followable = followable;
    }

	Vector3 GetDirToPlayer()
	{
		return (Player.instance.GetPosition() - GetPosition()).normalized;
	}

	Vector3 GetDirFromPlayer()
	{
		return (GetPosition() - Player.instance.GetPosition()).normalized;
	}

	/// <summary>
	/// Draws the attack cone of the given width and distance along aimDir and overwrites the
	/// aimAngle field.
	/// </summary>
	public void SetAttackAngle(int angle, Vector3 aimDir, float distance) {
		attackAngleTrans.gameObject.SetActive(true);
		attackAngleMeshMaker.Setup(angle, distance);

		aimAngle = MyUtils.GetAngleFromVector(aimDir);
		attackAngleTrans.localEulerAngles = new Vector3(0, 0, aimAngle);
	}

	public void SetInvulnerableAngle(int angleInvuln, int aimAngle)
	{
		SetInvulnerableAngle(angleInvuln, MyUtils.GetVectorFromAngle(aimAngle));
	}

	/// <summary>
	/// Friendly heroes never get a cone. The mesh is drawn 20 degrees wider than the cone that
	/// Damage checks, with radius 15. A stunned hero keeps the new values but the mesh is hidden,
	/// and because Damage only blocks while the mesh is active, stunned heroes can be hit from any
	/// side.
	/// </summary>
	public void SetInvulnerableAngle(int angleInvuln, Vector3 aimDir)
	{
		// this method is called to refresh combo timer
		if (!IsEnemy())
		{
			return;
		}

		this.angleInvuln = angleInvuln;
		this.invulnAimDir = aimDir;
		invulnerableAngleTrans.gameObject.SetActive(true);
		invulnerableAngleMeshMaker.Setup(angleInvuln + 20, 15f);

		aimAngle = MyUtils.GetAngleFromVector(aimDir);
		invulnerableAngleTrans.localEulerAngles = new Vector3(0, 0, aimAngle);

		if (IsStunned())
		{
			HideInvulnerableAngle();
		}
	}

	public void HideInvulnerableAngle()
	{
		invulnerableAngleTrans.gameObject.SetActive(false);
    }

	/// <summary>
	/// The mesh's active flag is the only switch Damage uses for cone blocking.
	/// </summary>
	public bool IsInvulnerableAngleActive()
	{
		return invulnerableAngleTrans.gameObject.activeSelf;
    }

	/// <summary>
	/// Turns the cone white and moves it linearly back to its default blue over 0.5 seconds, since
	/// colorChanger / 0.5 is added per second, then sets the default exactly; overlapping flashes
	/// each run their own updater.
	/// </summary>
	void FlashInvulnerableAngle()
	{
		Material invulnMaterial = invulnerableAngleTrans.GetComponent<MeshRenderer>().GetComponent<Renderer>().material;
		Color tempcolorHighlight = new Color(1, 1, 1, 1);
		Color colorDefault = MyUtils.GetColor255(13, 95, 255, 170);
		Color colorChanger = colorDefault - tempcolorHighlight;
		invulnMaterial.color = tempcolorHighlight;
		float flashTime = 0.5f;
		FunctionUpdater.NewFunc(() =>
		{
			flashTime -= Time.deltaTime;
			tempcolorHighlight += colorChanger / .5f * Time.deltaTime;
			invulnMaterial.color = tempcolorHighlight;


			if (flashTime <= 0f)
			{
				invulnMaterial.color = colorDefault;
				return true;
			}

			return false;
		});
	}


	public void HideAttackAngle()
	{
		attackAngleTrans.gameObject.SetActive(false);
	}

	/// <summary>
	/// Follow orders are left in place. Any other order first re-rolls pos from posList when that
	/// list has entries, then teleports the hero there, which is the zero vector for a default
	/// order with no list.
	/// </summary>
	void TeleportBehaviourType()
	{
		if (activeOrder.orderBehaviour == OrderBehaviour.Follow)
		{
		}
		else
		{
			if (activeOrder.posList != null && activeOrder.posList.Count > 0)
			{
				activeOrder.pos = activeOrder.posList[UnityEngine.Random.Range(0, activeOrder.posList.Count)];
			}
			transform.position = activeOrder.pos;
		}
	}

	/// <summary>
	/// Runs from LookingForTarget when no target was found and moves the hero by its order,
	/// treating anything within 15 units as arrived. On node types without a case here, only
	/// Patrol, Defend and Attack move, and only when they have a capture point. Castle, Village and
	/// Outpost patrols move without one.
	/// </summary>
	void UpdateBehaviourType()
	{
		switch (GameHandler.overmapNode.type)
		{
			default:
                switch (activeOrder.orderBehaviour)
                {
					case OrderBehaviour.Patrol:
					case OrderBehaviour.Defend:
					case OrderBehaviour.Attack:

						if (activeOrder.capturePoint == null)
						{
							StopMoving();
							unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), UnitAnimType.Hero_Idle);
						}
						else
						{
							if (Vector3.Distance(GetPosition(), activeOrder.pos) < 15f)
							{
								if (TryStopMoving())
								{
									unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), UnitAnimType.Hero_Idle);
								}
							}
							else
							{
								visualUnit_Stopped.SetActive(false);
								unitWalker.MoveTo(activeOrder.pos);
								unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), UnitAnimType.Hero_Walk);
							}
						break;
						}

                    break;
				}
            break;
			case OvermapNode.Type.Castle:
			case OvermapNode.Type.Village:
			case OvermapNode.Type.Outpost:

                switch (activeOrder.orderBehaviour)
                {
                    case OrderBehaviour.Follow:

                        // Two thresholds keep the follower from stuttering: a stopped hero starts
                        // walking only beyond 60 units, and a walking hero stops only within 15.
                        // At 40 units a stopped hero stays idle, while a walking one keeps going.
                        if (followable != null)
                        {
							if (IsStopped())
							{
								if (Vector3.Distance(GetPosition(), followable.GetPosition()) > 60f)
								{
									visualUnit_Stopped.SetActive(false);
									unitWalker.MoveTo(followable.GetPosition());
									unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), UnitAnimType.Hero_Walk);
								}
								else
								{
									unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), UnitAnimType.Hero_Idle);
								}
							}
							else
							{
								if (Vector3.Distance(GetPosition(), followable.GetPosition()) < 15f)
								{
									if (TryStopMoving())
									{
										unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), UnitAnimType.Hero_Idle);
									}
								}
								else
								{
									visualUnit_Stopped.SetActive(false);
									unitWalker.MoveTo(followable.GetPosition());
									unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), UnitAnimType.Hero_Walk);
								}
							}
						}
                        else
                        {
							// Without a followable the hero goes to its slot in playerSquad, which
							// must then be set; it walks until within 5 units.
							Vector3 followPos = playerSquad.GetHeroMoveTo(this);
							if (Vector3.Distance(GetPosition(), followPos) > 5f)
							{
								visualUnit_Stopped.SetActive(false);
								unitWalker.MoveTo(followPos, StopOnArrival);
								unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), UnitAnimType.Hero_Walk);
							}
							else
							{
								if (IsStopped() || TryStopMoving())
								{
									unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), UnitAnimType.Hero_Idle);
								}
								unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), UnitAnimType.Hero_Idle);
							}
						}

                        break;
                    case OrderBehaviour.Patrol:
                        if (Vector3.Distance(GetPosition(), activeOrder.pos) < 15f)
                        {
                            if (TryStopMoving())
                            {
                                unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), UnitAnimType.Hero_Idle);
                            }
                        }
                        else
                        {
                            visualUnit_Stopped.SetActive(false);
                            unitWalker.MoveTo(activeOrder.pos);
                            unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), UnitAnimType.Hero_Walk);
                        }
                    break;
                    case OrderBehaviour.Defend:
                    case OrderBehaviour.Attack:
                        if (activeOrder.capturePoint == null)
                        {
                            StopMoving();
                            unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), UnitAnimType.Hero_Idle);
                        }
                        else
                        {
                            if (Vector3.Distance(GetPosition(), activeOrder.pos) < 15f)
                            {
                                if (TryStopMoving())
                                {
                                    unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), UnitAnimType.Hero_Idle);
                                }
                            }
                            else
                            {
                                visualUnit_Stopped.SetActive(false);
                                unitWalker.MoveTo(activeOrder.pos);
                                unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), UnitAnimType.Hero_Walk);
                            }
                        break;
                    }
                break;
                }
            break;

			// Wilderness and Convoy patrols wander: after arrival, roamTimer counts down and a new
			// random roam point is picked, kept 5 to 10 seconds.
			case OvermapNode.Type.Wilderness:
			case OvermapNode.Type.Convoy:

				if (Vector3.Distance(GetPosition(), activeOrder.pos) < 15f)
				{
					if (TryStopMoving())
					{
						unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), UnitAnimType.Hero_Idle);
					}
					
					// roamTimer starts at zero, so the first arrival re-rolls the destination at
					// once.
					roamTimer -= Time.deltaTime;
					if (roamTimer <= 0f)
					{
						activeOrder.pos = activeOrder.posList[UnityEngine.Random.Range(0, activeOrder.posList.Count)];
						roamTimer = UnityEngine.Random.Range(5f, 10f);
					}
				}
				else
				{
					visualUnit_Stopped.SetActive(false);
					
					// The path callback replaces pos with the last node of the computed path, so
					// the 15-unit arrival test uses a point the path actually reaches.
					unitWalker.MoveTo(activeOrder.pos, StopOnArrival, SetFinalMovePosition(pos => activeOrder.pos = pos));
					unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), UnitAnimType.Hero_Walk);
				}
				break;
		}
	}

	/// <summary>
	/// A null path leaves the destination unchanged; a non-null path must have at least one node.
	/// </summary>
	private UnitWalker.DelOnPathCalculated SetFinalMovePosition(MyUtils.DelVoid_Vector3 SetPos) {
		return (Pathfinding.Path p) => {
			if (p != null) {
				SetPos(p.vectorPath[p.vectorPath.Count - 1]);
			}
		};
	}

	/// <summary>
	/// Plays the generic Idle animation, not Hero_Idle.
	/// </summary>
	void StopOnArrival()
	{
		unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), UnitAnimType.Idle);
	}

	/// <summary>
	/// The regen timer is raised, not reset, so overshoot carries over: at -0.01 outside a retreat
	/// it becomes 4.99. Regen and cone refresh also run while dead. The respawn countdown runs only
	/// while dead and before the map ends, and reports its progress to the hero list window.
	/// </summary>
	void UpdateTimers()
	{
		healthRegenTimer -= Time.deltaTime;
		if (healthRegenTimer <= 0f)
		{
			if (IsRetreating()) {
				healthRegenTimer += 2;
            } else {
				healthRegenTimer += 5;
            }
			if (health < healthMax)
			{
				health += 1;
				UpdateHealthBar();
            }
        }

		refreshHeroInvulnAngleTimer -= Time.deltaTime;
		if (refreshHeroInvulnAngleTimer <= 0f)
		{
			refreshHeroInvulnAngleTimer += heroInfo.invulnAngleRefreshTimer;
			SetupHeroInvulnerableAngle();
		}

        if (IsDead() && !MapResults.IsMapOver())
        {
            respawnTimer -= Time.deltaTime;
            Window_HeroInfoList.UpdateHeroDead(this.heroInfo, respawnTimer, respawnTimerMax);
            if (respawnTimer <= 0f)
            {
                Respawn();
            }
        }
    }


	/// <summary>
	/// Each frame runs passives, then timers, then the current state, then footsteps. The default
	/// label shares the empty PlayingAnimForced case, so a state with no case of its own does
	/// nothing.
	/// </summary>
	void Update()
	{
		UpdatePassiveHeroActionList();

		UpdateTimers();

		switch (state)
		{
			default:
		
				case State.PlayingAnimForced:
					break;
				case State.Executing_Hero_Action:
					TryDeflectArrows();
					// Update returns true when the action has finished; the hero then chases a
					// living target or searches again.
					if (activeHeroAction.Update())
					{
						// Hero Action Done
						activeHeroAction = null;
						if (target != null)
						{
							if (target.IsDead())
							{
								target = null;
								state = State.LookingForTarget;
                            }
							else
							{
								state = State.Chasing;
							}
						}
						else
						{
							state = State.LookingForTarget;
						}
					}
				break;
				case State.Retreating:
					// Once at the retreat point it either resumes target searching or, while still
					// hurt or with its squad scattered, picks a farther point if enemies are near.
					if (Vector3.Distance(GetPosition(), retreatPos) < 15f)
					{
						if (TryStopMoving())
						{
							unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), UnitAnimType.Hero_Idle);
						}
						
						// next order after retreating at a safe distance
						if (CanStopRetreating())
						{
							state = State.LookingForTarget;
						}
						else
						{
							// keep retreating further
							TryShouldRetreatFurther();
						}
					}
					else
					{
						visualUnit_Stopped.SetActive(false);
						
						unitWalker.MoveTo(retreatPos);
						unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), UnitAnimType.Hero_Walk);
					}
				break;

			case State.Wait:
				waitTimer -= Time.deltaTime;
				if (waitTimer <= 0f)
				{
					state = State.LookingForTarget;
				}
			break;

			case State.ForcedMovement:
				unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), UnitAnimType.Hero_Walk);
			break;

			case State.LookingForTarget:
				if (target == null)
				{
					target = FindTarget();
				}

				if (target == null)
				{
					UpdateBehaviourType();
					TryDeflectArrows();
				}
				else
				{
                    state = State.Chasing;
				}
			break;
			case State.Chasing:
				// Dropping a dead or far target, beyond 200 units, also releases this hero's
				// attacker slot on it.
				if (IsTargetDeadOrTooFar(target))
				{
					target?.RemAttacker();
					target = null;
					state = State.LookingForTarget;
					break;
				}
                TryGetBetterTargetTimer(ref target);

                Vector3 dirToTarget = target.GetPosition() - transform.position;
				Vector3 moveDir = dirToTarget.normalized;
				// Walks while farther than the target's size plus 15 and attacks only within size
				// plus 30; a size-10 target is approached to 25 units and attacked under 40.
				if (dirToTarget.magnitude > target.GetSize() + 15f)
				{
					visualUnit_Stopped.SetActive(false);
					unitWalker.MoveTo(target.GetPosition());
					unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), UnitAnimType.Hero_Walk);
				}
				else
				{//is within attacking distance
                    if (IsStopped())
                    {
                        unitAnimation.MovementDir(moveDir, UnitAnimType.Hero_Idle);
                    }
                    else {
                        if (TryStopMoving())
                        {
                            unitAnimation.MovementDir(moveDir, UnitAnimType.Hero_Idle);
                        }
                        else {
                            break;
                        }
                    }
				}

                // attackTimer is only decremented here, and only on frames where the hero is in
                // range and stopped.
                attackTimer -= Time.deltaTime;

				if (dirToTarget.magnitude < target.GetSize() + 30f
					&& attackTimer <= 0f)
				{
					if (IsStopped())
					{
						PickNewHeroAction();
					}
					else
					{
						if (!TryStopMoving())
						{
							break;
						}

						PickNewHeroAction();
					}
				}
				
				TryDeflectArrows();
                
				break;
			case State.Attacking:
				if (IsTargetDead(target))
				{
					CancelAttack();
					target = null;
					state = State.LookingForTarget;
					break;
				}
				// Holds position each frame and cancels back to Chasing when the target leaves
				// size plus 30.
				unitWalker.StopMoving();
				if (Vector3.Distance(target.GetPosition(), transform.position) > target.GetSize() + 30f)
				{
					CancelAttack();
				}
				else
				{
					dirToTarget = target.GetPosition() - transform.position;
					moveDir = dirToTarget.normalized;
					unitAnimation.UpdateAnimDir(UnitAnimType.Hero_Sword, moveDir, minionAttackSpeed);
				}
				TryDeflectArrows();
				break;

			case State.Stunned:
				stunnedTimer -= Time.deltaTime;
				if (stunnedTimer <= 0)
				{
					// StunOver switches to Chasing; a missing or dead target then sends the hero
					// back to LookingForTarget on the next frame.
					StunOver();
				}
			break;
			case State.Dead:
				// Runs once, since DestroySelf switches the state to Dead_Already. DestroySelf has
				// already moved the hero to spawnPos, so GetPosition here returns the spawn point;
				// the zero scale hides the hero until Respawn.
				target?.RemAttacker();
				DestroySelf();
				transform.localScale = Vector3.zero;
				Generic_Mesh_Script.AddGeneric("Mesh_Bodies", GetPosition(), 0f, 0, 0f, new Vector3(6, 6, 0));
				break;
            case State.Dead_Already:
                break;
        }

        // Footsteps play only while walking and while footstep sounds are allowed, and pause
        // otherwise.
        if (unitWalker.IsWalking() && GameHandler.CanPlayFootstepsSound())
        {
			if (!soundFootsteps.isPlaying)
			{
				soundFootsteps.Play();
			}
		}
		else
		{
			if (soundFootsteps.isPlaying)
			{
				soundFootsteps.Pause();
			}
		}
	}

	/// <summary>
	/// Every passive is updated each frame in every state, including while dead; return values are
	/// ignored.
	/// </summary>
	void UpdatePassiveHeroActionList()
	{
		foreach (Hero_Action heroAction in passiveHeroActionList)
		{
			heroAction.Update();
		}
	}

	/// <summary>
	/// Returns the first passive of the given type, or null when the hero has none.
	/// </summary>
	Hero_Action TryGetPassiveHeroAction(Hero_ActionInfo.Type heroActionInfoType)
	{
		foreach (Hero_Action heroAction in passiveHeroActionList)
		{
			if (heroAction.GetActionInfo().type == heroActionInfoType)
			{
				return heroAction;
            }
        }
		return null;
    }

	/// <summary>
	/// Ends the intro early by running the same completion path the animation would.
	/// </summary>
	public void StopAnimHeroIntro()
	{
		if (unitAnimation.IsActiveAnimType(UnitAnimType.Hero_Intro))
		{
			OnAnimComplete(UnitAnimType.Hero_Intro);
		}
	}

	/// <summary>
	/// Drops any action and target, releasing the attacker slot, and parks the state so Update does
	/// nothing until the intro completes. Unscaled time lets the intro play even with the time
	/// scale at zero.
	/// </summary>
	public void PlayAnimHeroIntro()
	{
        activeHeroAction = null;
        if (target != null)
        {
            target.RemAttacker();
        }
        target = null;
		state = State.PlayingAnimForced;
		unitAnimation.PlayAnimForced(UnitAnimType.Hero_Intro, new Vector3(0, -1));
		unitAnimation.SetUseUnscaledTime(true);
    }

    /// <summary>
    /// An active hero action receives all completion events; only without one does the hero handle
    /// Hero_Sword and Hero_Intro itself.
    /// </summary>
    public void OnAnimComplete(UnitAnimType unitAnimtype)
	{
		if (activeHeroAction != null)
		{
			activeHeroAction.OnAnimComplete(unitAnimtype);
        }
		else
		{
			switch (unitAnimtype)
			{
				case UnitAnimType.Hero_Sword:
					unitAnimation.PlayAnim(UnitAnimType.Hero_Idle);
				break;
				case UnitAnimType.Hero_Intro:
					state = State.LookingForTarget;
					unitAnimation.PlayAnim(UnitAnimType.Hero_Idle);
				break;
			}
		}
	}

	/// <summary>
	/// As with completion, an active action receives the triggers; otherwise a sword or shield-bash
	/// hit damages the current target.
	/// </summary>
	public void OnAnimTrigger(string trigger)
	{
		if (activeHeroAction != null)
		{
            activeHeroAction.OnAnimTrigger(trigger);
        }
		else
		{
            switch (trigger)
            {
				case "SHIELD_BASH_HIT":
				case "SWORD_HIT":
                    Attack_Hit();
                    break;
            }
        }
	}

	/// <summary>
	/// The action from heroInfo.SpawnHeroAction is driven by the Executing_Hero_Action case in
	/// Update, which calls it without a null check.
	/// </summary>
	public void PickNewHeroAction()
	{
		StopMoving();
		activeHeroAction = heroInfo.SpawnHeroAction(this, unitAnimation, target);
		state = State.Executing_Hero_Action;
	}

	/// <summary>
	/// The action may refuse to cancel; it then keeps running and the state stays unchanged.
	/// </summary>
	public void CancelActiveHeroAction()
	{
		if (activeHeroAction != null)
		{
			if (activeHeroAction.TryCancelAction())
			{
				activeHeroAction = null;
				state = State.LookingForTarget;
				HideActiveSkill();
			}
		}
    }

	public void Attack_Hit()
	{
        // Attack Logic
        if (target != null)
        {
            target.Damage(this, damageInfo);
        }
        transform.Find("Attacking").gameObject.SetActive(false);
    }

	/// <summary>
	/// Stuns for 6 seconds. The action is dropped even when it refused to cancel, and both cones
	/// are hidden, so the hero takes button hits from any side until a refresh shows the cone
	/// again.
	/// </summary>
	void StunStart()
	{
		unitWalker.StopMoving();
		state = State.Stunned;
		stunnedTimer = 6f;
		activeHeroAction = null;
		HideInvulnerableAngle();
		HideAttackAngle();

		unitAnimation.PlayAnim(UnitAnimType.Hero_Idle);

		transform.Find("Stunned").gameObject.SetActive(true);
    }

	void StunOver()
	{
        state = State.Chasing;
        transform.Find("Stunned").gameObject.SetActive(false);
    }

	bool IsStunned()
	{
		return state == State.Stunned;
    }

	bool CanGetStunned()
	{
		return true;
	}

	public void GetStunned()
	{
		if (CanGetStunned()) {
			CancelAttackIfAttacking();
			CancelActiveHeroAction();
			StunStart();
		}
	}

	/// <summary>
	/// Countering has no effect on a hero.
	/// </summary>
	public void GetCountered() {
	}



	/// <summary>
	/// Flashes before changing health, then clamps to max. The optional body flash goes from green
	/// to white over 0.5 seconds as red and blue rise by 2 per second.
	/// </summary>
	public void HealthHeal(int amt, bool flash)
	{
		FlashHealthBarHeal(amt);
		health += amt;
		if (health > healthMax)
		{
			health = healthMax;
		}
		UpdateHealthBar();

		if (flash)
		{
			float otherColor = 0;
			Color color = new Color(0f, 1f, 0f);
			Material mat = transform.Find("Body").GetComponent<MeshRenderer>().material;
			FunctionUpdater.NewFunc(() =>
			{
				otherColor += 2 * Time.deltaTime;

				color.r = otherColor;
				color.b = otherColor;
				mat.color = color;

				return otherColor >= 1;
			}, "HealthHealFlash", true);
		}
	}

	/// <summary>
	/// Each death adds 0.3, plus 0.1 for each unit of countAllies. The loop skips this hero, so
	/// with two other heroes on the same team, dead or alive, countAllies ends at 1 and the
	/// multiplier grows by 0.4; with one other it ends at 0 and adds nothing extra.
	/// </summary>
	void IncreaseRespawnTimerMultiplier()
    {
		respawnTimerMultiplier += 0.3f;

        int countAllies = -1; // -1 represents itself
        foreach (Hero hero in instanceList)
        {
			if (hero == this)
			{
				continue;
			}
			if (hero.IsEnemy() == this.IsEnemy())
			{
				countAllies++;
			}
		}

        if (countAllies > 0)
        {
            respawnTimerMultiplier += 0.1f * countAllies;
        }
    }


	/// <summary>
	/// Skips the damage path, so no stats are recorded and the respawn multiplier is unchanged;
	/// Update's Dead case does the teardown.
	/// </summary>
	public void Suicide()
	{
		health = 0;
		state = State.Dead;
	}

	public void Damage(ITargetableObject attackerObject, Damage_Info damageInfo)
	{
		Damage(attackerObject, damageInfo.hero);
	}

	/// <summary>
	/// Arrows deal one extra point, so an arrow carrying 2 removes 3. Checking state Dead as well
	/// as IsDead stops a second hit in the same frame from counting the kill twice.
	/// </summary>
	public void Damage(ITargetableObject attackerObject, int dmgAmount)
	{
		if (IsDead() || state == State.Dead) return;
		if (attackerObject is Object_Arrow)
		{
			dmgAmount += 1;
		}
        FlashHealthBarDamage(dmgAmount);
        health -= dmgAmount;
        UpdateHealthBar();
		Blood_Handler.SpawnBlood(GetPosition(), GetPosition() - attackerObject.GetPosition());
        if (health <= 0)
        {
            state = State.Dead;

			if (IsEnemy()) {
				GameState_Stats.AddStats(GameState_Stats.Type.KnightKilled);
			} else {
				GameState_Stats.AddStats(GameState_Stats.Type.FriendlyKnightKilled);
			}
		
			IncreaseRespawnTimerMultiplier();
		}
        else
        {
            BodyFlashRed();
        }
    }

	public void Damage(ITargetable attacker, Damage_Info damageInfo)
	{
		Damage(attacker, damageInfo.hero);
	}

	/// <summary>
	/// Same as the object overload without the arrow bonus; a lethal hit records the kill for the
	/// right team and lengthens this hero's next respawn.
	/// </summary>
	public void Damage(ITargetable attacker, int dmgAmount)
	{
		if (IsDead() || state == State.Dead) return;
		FlashHealthBarDamage(dmgAmount);
		health -= dmgAmount;
		UpdateHealthBar();
		Blood_Handler.SpawnBlood(GetPosition(), GetPosition() - attacker.GetPosition());

		if (health <= 0)
		{
			state = State.Dead;

			if (IsEnemy()) {
				GameState_Stats.AddStats(GameState_Stats.Type.KnightKilled);
			} else {
				GameState_Stats.AddStats(GameState_Stats.Type.FriendlyKnightKilled);
			}
		
			IncreaseRespawnTimerMultiplier();
		}
        else
        {
            BodyFlashRed();
        }
    }

	/// <summary>
	/// Returns true when the button matched the sequence. The cone check uses the player's position
	/// rather than the attacker's; a blocked hit flashes the cone and knocks the player back 5
	/// units.
	/// </summary>
	public bool Damage(Player.GamepadButton gamepadButton, ITargetable attacker)
	{
        if (IsDead() || state == State.Dead) return false;
        if (IsInvulnerableAngleActive() && MyUtils.IsPosInsideFov(GetPosition(), invulnAimDir, Player.instance.GetPosition(), angleInvuln))
		{
			// player is attacking inside the hero's invulnerable area 
			FlashInvulnerableAngle();
			Sound_Manager.PlaySound(Sound.Sword_Wrong, GetPosition());
			Player.instance.Knockback(GetPosition(), 5f);
			return false;
		}


		if (activeHeroHealth.Damage(gamepadButton))
		{
			ResetRefreshHeroInvulnAngleTimer();
			lastPlayerAttackDir = Player.instance.GetPosition() - GetPosition();
			SetupVisualHealthButtons();

			if (activeHeroHealth.IsDepleted())
			{
				Sound_Manager.PlaySound(Sound.Sword_Kill, GetPosition());

				Damage(Player.instance, heroHealthAmountPerCombo);
				// The dead flag stays false until DestroySelf, so after a lethal combo the stat is
				// counted through state Dead while the !IsDead() branch still builds a new
				// sequence.
				if (IsDead() || state == State.Dead)
				{
					GameState_Stats.AddStats(GameState_Stats.Type.PlayerKnightsKilled);
				}
				if (!IsDead())
				{
					SetupHeroHealth();
					SetupVisualHealthButtons();
				}
			}
			else
			{
				Sound_Manager.PlaySound(Sound.Sword_Hit, GetPosition());
			}
			
			return true;
		}
		// A wrong button lets riposte and reset passives react before the wrong-button flash and
		// sound.
		Hero_Action passiveHeroAction = TryGetPassiveHeroAction(Hero_ActionInfo.Type.Passive_RiposteWrongButton);
		if (passiveHeroAction != null)
		{
			(passiveHeroAction as Hero_Action_Passive_RiposteWrongButton).PlayerHitWrongButton();
		}

		passiveHeroAction = TryGetPassiveHeroAction(Hero_ActionInfo.Type.Passive_ResetWrongButton);
		if (passiveHeroAction != null)
		{
			(passiveHeroAction as Hero_Action_Passive_ResetWrongButton).PlayerHitWrongButton();
		}
		FlashWrongHealthButton();
		Sound_Manager.PlaySound(Sound.Sword_Wrong, GetPosition());

		return false;
	}

	public List<Player.GamepadButton> GetHealthButtonList()
	{
		return activeHeroHealth.healthButtonsTotal;
	}

	/// <summary>
	/// Resets the sequence in Hero_Health and redraws the buttons to match.
	/// </summary>
	public void ResetHealthButtons()
	{
		activeHeroHealth.ResetHealthButtons();
		SetupVisualHealthButtons();
	}

	/// <summary>
	/// Each combo restarts the cone refresh and records the hit direction. Flurry multiplies the
	/// damage by its effect cast to int, so an effect of 2.7 deals twice heroHealthAmountPerCombo,
	/// and it also tries to cancel the current action.
	/// </summary>
	public void DamagePlayerCombo(Player.Combo combo)
	{
		switch (combo)
		{
			case Player.Combo.Spike:
				ResetRefreshHeroInvulnAngleTimer();
				lastPlayerAttackDir = Player.instance.GetPosition() - GetPosition();
				Damage(Player.instance, heroHealthAmountPerCombo);
				break;
			case Player.Combo.Whirlwind:
				ResetRefreshHeroInvulnAngleTimer();
				lastPlayerAttackDir = Player.instance.GetPosition() - GetPosition();
				Damage(Player.instance, heroHealthAmountPerCombo);
				break;
			case Player.Combo.Flurry:
				ResetRefreshHeroInvulnAngleTimer();
				lastPlayerAttackDir = Player.instance.GetPosition() - GetPosition();
				Damage(Player.instance, heroHealthAmountPerCombo * (int)GameState.comboInfo.GetEffect(Player.Combo.Flurry));
				CancelActiveHeroAction();
				break;
		}
	}

	/// <summary>
	/// Returns to Chasing; the target is kept.
	/// </summary>
	void CancelAttack()
	{
		state = State.Chasing;
		transform.Find("Attacking").gameObject.SetActive(false);
	}

	void CancelAttackIfAttacking()
	{
		if (state == State.Attacking)
		{
			CancelAttack();
		}
	}

	/// <summary>
	/// Called once from the Dead case: it sets the dead flag, hides both cones, parks the hero at
	/// spawnPos, empties its button row, records the death on the overmap hero if any, and
	/// broadcasts Hero_Died.
	/// </summary>
	protected void DestroySelf()
	{
        dead = true;
        HideInvulnerableAngle();
        HideAttackAngle();
        transform.Find("Attacking").gameObject.SetActive(false);
		transform.position = spawnPos;
		SetupVisualHealthButtons(null);
		state = State.Dead_Already;
		
		if (overmapHero != null) {
			MapResults.AddDeathOvermapHero(overmapHero);
        }

		Event_Speaker.Broadcast(Event_Trigger.Hero_Died, this);
    }

	public void AddKill()
    {
		if (overmapHero != null) {
			MapResults.AddKillOvermapHero(overmapHero);
        }
    }

    /// <summary>
    /// Stores the speed and passes it to the walker, which GetMoveSpeed then reports.
    /// </summary>
    public void SetBaseSpeed(float baseSpeed)
	{
		this.baseSpeed = baseSpeed;
		unitWalker.SetSpeed(baseSpeed);
	}

	public bool CanBeCountered()
	{
		return true;
	}

	public Vector3 GetPosition()
	{
        // Unity reports a destroyed transform as null, so a destroyed hero reports the zero
        // vector.
        if (transform == null)
            return Vector3.zero;
		return transform.position;
	}

	public void TeleportTo(Vector3 pos)
	{
		transform.position = pos;
	}

	public float GetMaxCounterDistance()
	{
		return 40f;
	}

	public int GetCounterPriority()
	{
		return 10;
	}

	public bool IsEnemy()
	{
		return heroInfo.isEnemy;
	}

	public bool IsPlayer()
	{
		return false;
	}

	public bool IsDead()
	{
		return dead;
	}

	public bool IsNeutral()
	{
		return false;
	}

	public virtual float GetSize() { return 0f; }

	/// <summary>
	/// Counts units that have taken this hero as a target; Respawn resets it.
	/// </summary>
	protected int attackerCount;
	public void AddAttacker()
	{
		attackerCount++;
	}

	public void RemAttacker()
	{
		attackerCount--;
	}

    public bool CanAddAttacker()
    {
		// The cap grows with level: a level 3 hero accepts up to 14 attackers.
		return attackerCount < 8 + heroInfo.level * 2;
    }

	public float GetMoveSpeed()
	{
		return unitWalker.GetSpeed();

	}

	public Vector3 GetMoveVector()
	{
		if (IsStopped()) return Vector3.zero;
		return unitWalker.GetLastMoveDir();
	}

	public Transform GetTransform()
	{
		return transform;
	}

	public bool CanBeTargeted()
	{
		return true;
	}

    /// <summary>
    /// The raycast uses GameHandler.layerMaskExceptObjects; on a hit the push is shortened to the
    /// hit distance, so a 5-unit push toward a wall 2 units away moves 2. When from equals the
    /// hero's position the direction is zero and nothing moves.
    /// </summary>
    public void Knockback(Vector3 from, float distance)
	{
		Vector3 dir = (transform.position - from).normalized;
		dir.z = 0;
		RaycastHit2D mRaycast = TestRaycast(dir, distance);

		if (mRaycast.collider != null)
		{
			distance = mRaycast.distance;
		}
		transform.position += dir * distance;

    }

	RaycastHit2D TestRaycast(Vector3 dir, float distance)
	{
		return TestRaycast(GetPosition(), dir, distance);
	}
	RaycastHit2D TestRaycast(Vector3 from, Vector3 dir, float distance)
	{
		return Physics2D.Raycast(from, dir, distance, GameHandler.layerMaskExceptObjects);
	}

	/// <summary>
	/// Turns the body red and brings green and blue back up by 2 per second, reaching white in 0.5
	/// seconds.
	/// </summary>
	void BodyFlashRed()
	{
		float otherColor = 0;
		Color color = new Color(1f, 0f, 0f);
		Material mat = transform.Find("Body").GetComponent<MeshRenderer>().material;
		FunctionUpdater.NewFunc(() =>
		{
			otherColor += 2 * Time.deltaTime;

			color.g = otherColor;
			color.b = otherColor;
			mat.color = color;

			return otherColor >= 1;
		});
    }

	/// <summary>
	/// CanStopHere returns true in every case, so this always stops the hero and returns true.
	/// </summary>
	bool TryStopMoving()
	{
		if (CanStopHere())
		{
			StopMoving();
			return true;
		}
		return false;
	}

	public void StopMoving()
	{
		visualUnit_Stopped.SetActive(true);
		unitWalker.StopMoving();
	}

	/// <summary>
	/// Whether the hero is stopped is read from the VisualUnit_Stopped child: StopMoving shows it
	/// and each walk command hides it.
	/// </summary>
	bool IsStopped()
	{
		return visualUnit_Stopped.activeSelf;
    }

	/// <summary>
	/// Hides the stopped marker; StopMoving, which follows in TryStopMoving, shows it again.
	/// </summary>
	bool CanStopHere()
	{
		visualUnit_Stopped.SetActive(false);
		return true;
    }

	protected bool IsTargetDead(ITargetable target)
	{
		return target == null || target.IsDead();
    }

	/// <summary>
	/// Targets more than 200 units away count as lost.
	/// </summary>
	protected bool IsTargetDeadOrTooFar(ITargetable target)
	{
		return target == null || target.IsDead() || Vector3.Distance(target.GetPosition(), GetPosition()) > 200f;
	}

	/// <summary>
	/// Holds the Time.time at which the next better-target check may run, so checks happen at most
	/// every 0.2 seconds.
	/// </summary>
	float getBetterTargetTimer;
	protected void TryGetBetterTargetTimer(ref ITargetable target)
	{
		if (Time.time - getBetterTargetTimer > 0)
		{
			TryGetBetterTarget(ref target);
			getBetterTargetTimer = Time.time + 0.2f;
		}
	}

	/// <summary>
	/// Looks within 100 units for a unit on the same team as the current target, with a building as
	/// fallback, and switches only to one strictly closer. The attacker slot moves with it. The
	/// target must be non-null, which Chasing ensures before calling.
	/// </summary>
	protected void TryGetBetterTarget(ref ITargetable target)
	{
		ITargetable foundTarget;
		if (target.IsEnemy())
		{
			foundTarget = Unit.GetEnemyTarget(GetPosition(), 100f, target);

			ITargetable buildingTarget = Building.GetTarget(GetPosition(), 100f, !IsEnemy(), target);
			if (foundTarget == null)
			{
				foundTarget = buildingTarget;
            }
        }
		else
		{
			foundTarget = Unit.GetFriendlyTarget(GetPosition(), 100f, target);
			ITargetable buildingTarget = Building.GetTarget(GetPosition(), 100f, !IsEnemy(), target);
			if (foundTarget == null)
			{
				foundTarget = buildingTarget;
			}
		}
		
		if (foundTarget != null && Vector3.Distance(GetPosition(), foundTarget.GetPosition()) < Vector3.Distance(GetPosition(), target.GetPosition()))
		{
			target.RemAttacker();
			target = foundTarget;
			target.AddAttacker();
		}
	}

	public void ChangeLayerToEffectsCamera(bool set)
	{
		// Moves only the Body to layer 13 when set and to layer 0 otherwise.
		transform.Find("Body").gameObject.layer = set ? 13 : 0;
	}

	public void ChangeHealthButtonsLayerToEffectsCamera(bool set)
	{
		this.healthButtonsLayerOnEffectsCamera = set;
		// Remembered so SetupVisualHealthButtons can re-apply it to rebuilt buttons.
		MyUtils.SetAllChildrenLayer(healthButtonsTrans, set ? 13 : 0);
	}

	public void SetHealthButtonsAsAny(bool set)
	{
		this.damagedByAnyHealthButton = set;
		OnChangeInput();
	}

	public void SetHealthButtonsVisible(bool visible)
	{
		this.healthButtonsTrans.gameObject.SetActive(visible);
    }

	/// <summary>
	/// These team-wide setters apply to every hero of the team, dead ones included.
	/// </summary>
	public static void SetAllUnitsAnyHealthButton(bool teamIsEnemy, bool set)
    {
		foreach (Hero hero in instanceList)
        {
			if (hero.IsEnemy() == teamIsEnemy)
			{
				hero.SetHealthButtonsAsAny(set);
			}
		}
	}

	public static void SetAllUnitsLayerToEffectsCamera(bool teamIsEnemy, bool set)
    {
		foreach (Hero hero in instanceList)
        {
			if (hero.IsEnemy() == teamIsEnemy)
			{
				hero.ChangeLayerToEffectsCamera(set);
			}
		}
	}

	public static void SetAllUnitsHealthButtonsLayerToEffectsCamera(bool teamIsEnemy, bool set)
	{
		foreach (Hero hero in instanceList)
		{
			if (hero.IsEnemy() == teamIsEnemy)
			{
				hero.ChangeHealthButtonsLayerToEffectsCamera(set);
			}
		}
	}

	/// <summary>
	/// Skips dead heroes and the other team, keeps heroes strictly inside maxDistance and returns
	/// the closest, keeping the first one found on ties.
	/// </summary>
	public static ITargetable GetClosestTarget(Vector3 pos, float maxDistance, bool targetTeamIsEnemy)
	{
		ITargetable closestTarget = null;
		foreach (ITargetable target in Hero.instanceList) {
			if (target.IsDead())
				continue;
			if (target.IsEnemy() != targetTeamIsEnemy)
				continue;
			if (Vector3.Distance(pos, target.GetPosition()) < maxDistance)
			{
				if (closestTarget == null)
				{
					closestTarget = target;
				}
				else
				{
					if (Vector3.Distance(pos, target.GetPosition()) < Vector3.Distance(pos, closestTarget.GetPosition()))
					{
						closestTarget = target;
					}
				}
			}
		}

		return closestTarget;
	}

	/// <summary>
	/// Dead heroes are included; the cone test and the distance test must both pass.
	/// </summary>
	public static List<ITargetable> GetHeroesInsideFovArea(Vector3 pos, Vector3 aimVector, float fov, float distance, bool teamIsEnemy)
	{
		List<ITargetable> targetList = new List<ITargetable>();
		
		foreach (ITargetable target in Hero.instanceList)
		{
			if (target.IsEnemy() != teamIsEnemy)
				continue;
			if (MyUtils.IsPosInsideFov(pos, aimVector, target.GetPosition(), fov) 
				&& Vector3.Distance(pos, target.GetPosition()) <= distance)
			{
				targetList.Add(target);
			}
		}
		
		return targetList;
	}

	/// <summary>
	/// Dead heroes are included; the _Alive variant removes them.
	/// </summary>
	public static List<ITargetable> GetHeroesInsideAoeArea(Vector3 pos, float distance, bool teamIsEnemy)
	{
		List<ITargetable> targetList = new List<ITargetable>();
		
		foreach (ITargetable target in Hero.instanceList)
		{
			if (target.IsEnemy() != teamIsEnemy)
				continue;
			if (Vector3.Distance(pos, target.GetPosition()) <= distance)
			{
				targetList.Add(target);
			}
		}
		
		return targetList;
	}

	public static List<ITargetable> GetHeroesInsideAoeArea_Alive(Vector3 pos, float distance, bool teamIsEnemy)
	{
		List<ITargetable> targetList = GetHeroesInsideAoeArea(pos, distance, teamIsEnemy);

		// Stepping i back after RemoveAt makes the next element be checked at the same index: with
		// dead, dead, alive, both dead entries are removed.
		for (int i = 0; i < targetList.Count; ++i)
		{
			if (targetList[i].IsDead())
			{
				targetList.RemoveAt(i);
				i--;
			}
		}
		
		return targetList;
	}

	/// <summary>
	/// True for a team with no heroes at all. It reads the dead flag, so a hero killed this frame
	/// counts as alive until DestroySelf runs.
	/// </summary>
	public static bool AreAllHeroesDead(bool teamIsEnemy)
	{
		foreach (Hero hero in Hero.instanceList)
		{
			if (hero.IsEnemy() == teamIsEnemy && !hero.IsDead())
			{
				return false;
			}
		}

		return true;
	}
}
