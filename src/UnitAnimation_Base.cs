using UnityEngine;

/// <summary>
/// Plays the animations of the skeleton on the child "Body", facing a direction. Each animation lasts
/// its set time, scaled by the skeleton's frame rate mod, this component's own mod and the play speed,
/// in scaled or unscaled time; it fires its triggers on the way and, unless it loops, completes at its end.
/// </summary>
public class UnitAnimation_Base : MonoBehaviour {

    public System.Action<UnitAnim> onAnimComplete;
    public System.Action<string> onAnimTrigger;
    public System.Action<int, UnitAnimType> onAnimPlayNew;

    protected UnitSkeleton unitSkeleton;
    protected UnitAnim activeUnitAnim;
    protected Vector3 animDir = new Vector3(0, -1);
    protected float frameRateMod = 1f;
    protected float animSpeed = 1f;
    private float animTime;
    private int nextTrigger;
    private bool animComplete;
    private bool useUnscaledTime;

    private void Awake() {
        unitSkeleton = transform.Find("Body").GetComponent<UnitSkeleton>();
    }

    private void Update() {
        if (activeUnitAnim == null || animComplete || !unitSkeleton.enabled) {
            return;
        }
        UnitAnim unitAnim = activeUnitAnim;
        animTime += (useUnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime) * GetFrameRate();
        while (nextTrigger < unitAnim.triggers.Length && unitAnim.triggerTimes[nextTrigger] * unitAnim.duration <= animTime) {
            OnAnimTrigger(unitAnim.triggers[nextTrigger++]);
            if (activeUnitAnim != unitAnim) {
                // The trigger started another animation.
                return;
            }
        }
        if (animTime >= unitAnim.duration) {
            if (unitAnim.loop) {
                animTime %= unitAnim.duration;
                nextTrigger = 0;
            } else {
                animComplete = true;
                OnAnimComplete(unitAnim);
            }
        }
    }

    protected virtual float GetFrameRate() {
        return unitSkeleton.frameRateMod * frameRateMod * animSpeed;
    }

    protected virtual void OnAnimTrigger(string trigger) {
        if (onAnimTrigger != null) {
            onAnimTrigger(trigger);
        }
    }

    protected virtual void OnAnimComplete(UnitAnim unitAnim) {
        if (onAnimComplete != null) {
            onAnimComplete(unitAnim);
        }
    }

    /// <summary>
    /// Starts the animation from its first frame.
    /// </summary>
    private void Play(UnitAnimType unitAnimType, Vector3 dir, float speed) {
        activeUnitAnim = UnitSkeleton.GetUnitAnim(unitAnimType);
        animTime = 0f;
        nextTrigger = 0;
        animComplete = false;
        animSpeed = speed;
        SetDir(dir);
        unitSkeleton.SetActiveUnitAnim(activeUnitAnim);
        if (onAnimPlayNew != null) {
            onAnimPlayNew(MyUtils.GetAngleFromVector(animDir), unitAnimType);
        }
    }

    protected void SetDir(Vector3 dir) {
        if (dir != Vector3.zero) {
            animDir = dir;
        }
    }

    /// <summary>
    /// True while the animation plays and has not completed.
    /// </summary>
    public bool IsActiveAnimType(UnitAnimType unitAnimType) {
        return activeUnitAnim != null && activeUnitAnim.unitAnimType == unitAnimType && !animComplete;
    }

    /// <summary>
    /// Faces dir with the animation, starting it unless it is already playing.
    /// </summary>
    public virtual void MovementDir(Vector3 dir, UnitAnimType unitAnimType) {
        if (IsActiveAnimType(unitAnimType)) {
            SetDir(dir);
        } else {
            Play(unitAnimType, dir, 1f);
        }
    }

    /// <summary>
    /// Turns the running animation toward dir; another animation is left as it is.
    /// </summary>
    public void UpdateAnimDir(Vector3 dir, UnitAnimType unitAnimType) {
        if (IsActiveAnimType(unitAnimType)) {
            SetDir(dir);
        }
    }

    public Vector3 GetAnimDir() {
        return animDir;
    }

    public void PlayAnim(UnitAnimType unitAnimType) {
        MovementDir(animDir, unitAnimType);
    }

    public void PlayAnim(UnitAnimType unitAnimType, Vector3 dir) {
        MovementDir(dir, unitAnimType);
    }

    /// <summary>
    /// Like MovementDir, at speed times the normal rate.
    /// </summary>
    public void PlayAnim(UnitAnimType unitAnimType, Vector3 dir, float speed) {
        MovementDir(dir, unitAnimType);
        animSpeed = speed;
    }

    /// <summary>
    /// Restarts the animation even when it is already playing.
    /// </summary>
    public void PlayAnimForced(UnitAnimType unitAnimType, Vector3 dir) {
        Play(unitAnimType, dir, 1f);
    }

    /// <summary>
    /// angle in degrees, counter-clockwise from the right.
    /// </summary>
    public void PlayAnimForced(UnitAnimType unitAnimType, int angle) {
        PlayAnimForced(unitAnimType, MyUtils.GetVectorFromAngle(angle));
    }

    public void SetUseUnscaledTime(bool useUnscaledTime) {
        this.useUnscaledTime = useUnscaledTime;
    }

}
