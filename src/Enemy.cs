using UnityEngine;

/// <summary>
/// Base of the enemy unit kinds: their chase states on Unit's numbers, relocation around the target
/// and the row of health buttons the player has to press to kill them.
/// </summary>
public class Enemy : Unit {

    private bool healthButtonsAsAny;

    /// <summary>
    /// Probes each distance in turn, and within it each angle, turned from the target's bearing to
    /// this unit; the first point the unit can stop at wins.
    /// </summary>
    protected bool TryRelocateAroundTarget(ITargetable target, float[] distances, int[] angles, out Vector3 pos) {
        int bearing = MyUtils.GetAngleFromVector(GetPosition() - target.GetPosition()) - 90;
        return TryRelocateAroundPosition(target.GetPosition(), distances, System.Array.ConvertAll(angles, angle => angle + bearing), out pos, false);
    }

    /// <summary>
    /// Killed by the player's slashing combo (or sword during SuperSelf), the unit leaves no body on
    /// the ground: its corpse is flung off the player instead.
    /// </summary>
    protected override void UpdateState() {
        if (state == BaseState.Dead && !b_SpawnStaticDeadBody) {
            Enemy_DeadBody deadBody = Instantiate(GameHandler.pfEnemy_DeadBody, GetPosition(), Quaternion.identity).GetComponent<Enemy_DeadBody>();
            deadBody.Setup(level, transform.Find("Body").GetComponent<MeshRenderer>().material, Player.instance.GetPosition());
        }
        base.UpdateState();
    }

    /// <summary>
    /// Rebuilds one prompt per health button, 5 wide and 6 apart, centred 10 above the unit.
    /// </summary>
    protected void SetupVisualHealthButtons() {
        MyUtils.DestroyChildren(healthButtonsTrans);
        float size = 5f;
        for (int i = 0; i < healthButtons.Count; i++) {
            GameObject goHealthBtn = new GameObject("HealthButton", typeof(SpriteRenderer));
            goHealthBtn.transform.parent = healthButtonsTrans;
            goHealthBtn.transform.localScale = new Vector3(size, size);
            goHealthBtn.transform.localPosition = new Vector3(i * (size + 1f), 0f);
            SpriteRenderer spriteRenderer = goHealthBtn.GetComponent<SpriteRenderer>();
            if (healthButtonsAsAny) {
                spriteRenderer.sprite = InputHandler.IsActiveInput_Gamepad() ? SpriteHolder.instance.s_GamepadButton_XY : SpriteHolder.instance.keyboardXY;
            } else {
                spriteRenderer.sprite = InputHandler.GetSprite(healthButtons[i] == Player.GamepadButton.X ? InputHandler.ButtonAction.Attack_X : InputHandler.ButtonAction.Attack_Y);
            }
            spriteRenderer.sortingOrder = 10150;
        }
        healthButtonsTrans.localPosition = new Vector3(-(healthButtons.Count - 1) * (size + 1f) / 2f, 10f);
    }

    protected override void UpdateVisualHealthButtons() {
        SetupVisualHealthButtons();
    }

    /// <summary>
    /// The next button to press flashes red and fades back to white.
    /// </summary>
    protected override void FlashWrongHealthButton() {
        foreach (Transform child in healthButtonsTrans) {
            SpriteRenderer spriteRenderer = child.GetComponent<SpriteRenderer>();
            Color color = new Color(1f, 0f, 0f);
            FunctionUpdater.NewFunc(() => {
                if (spriteRenderer == null) {
                    return true;
                }
                color.g += 4f * Time.deltaTime;
                color.b = color.g;
                spriteRenderer.color = color;
                return color.g >= 1f;
            });
            break;
        }
    }

    /// <summary>
    /// Shows a combined prompt on every button, for when any attack button hits.
    /// </summary>
    public void SetHealthButtonsAsAny(bool set) {
        healthButtonsAsAny = set;
        SetupVisualHealthButtons();
    }

    /// <summary>
    /// Drops the buttons beyond the first n, so the unit dies in at most n hits.
    /// </summary>
    public void SetHealthButtonsToNMaximum(int n) {
        if (healthButtons.Count > n) {
            healthButtons.RemoveRange(n, healthButtons.Count - n);
            SetupVisualHealthButtons();
        }
    }

    /// <summary>
    /// A player's combo kills the unit outright.
    /// </summary>
    public override void DamagePlayerCombo(Player.Combo combo) {
        SuicideVisual();
    }

    /// <summary>
    /// The kinds' state names, on the numbers Unit's own code sets: 3 find target, 4 chase,
    /// 5 relocate, 6 attack in progress; the skill state is a number of its own.
    /// </summary>
    protected new class BaseState : Unit.BaseState {
        public const int Attacking_Find_Target = LookingForTarget;
        public new const int Attacking = Chasing;
        public const int Attacking_Relocate = RelocatingAroundTarget;
        public const int Attacking_AttackingFromAfar = Unit.BaseState.Attacking;
        public const int Attacking_Skill = 9;
    }

}
