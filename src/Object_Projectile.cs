using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A projectile that flies at its target's current position and acts on it on arrival; if the target
/// dies first it lands where the target was. A countered one turns back, harmless, and is gone after
/// half a second. Each kind T keeps its own instanceList.
/// </summary>
public abstract class Object_Projectile<T> : MonoBehaviour, ITargetableObject where T : Object_Projectile<T> {

    public static List<T> instanceList = new List<T>();

    public float speed = 200f;
    protected ITargetable target;
    protected Damage_Info damageInfo;
    private bool isFromEnemy;
    private bool countered;
    private float counteredTimer = .5f;
    private Vector3 targetPosition;
    private Vector3 moveDir;

    protected static T Spawn(Transform prefab, Vector3 position, ITargetable target, bool isFromEnemy, Damage_Info damageInfo) {
        T projectile = Instantiate(prefab, position, Quaternion.identity).GetComponent<T>();
        projectile.target = target;
        projectile.isFromEnemy = isFromEnemy;
        projectile.damageInfo = damageInfo;
        projectile.targetPosition = target.GetPosition();
        projectile.moveDir = (projectile.targetPosition - position).normalized;
        return projectile;
    }

    private void Awake() {
        instanceList.Add((T)this);
    }

    private void OnDestroy() {
        instanceList.Remove((T)this);
    }

    private void Update() {
        float step = speed * Time.deltaTime;
        if (countered) {
            transform.position += moveDir * step;
            counteredTimer -= Time.deltaTime;
            if (counteredTimer <= 0f) {
                Destroy(gameObject);
            }
            return;
        }
        if (!target.IsDead()) {
            targetPosition = target.GetPosition();
        }
        Vector3 toTarget = targetPosition - transform.position;
        if (toTarget.magnitude <= step) {
            transform.position = targetPosition;
            if (!target.IsDead()) {
                HitTarget();
            }
            Destroy(gameObject);
        } else {
            moveDir = toTarget.normalized;
            transform.position += moveDir * step;
            transform.localEulerAngles = new Vector3(0, 0, MyUtils.GetAngleFromVector(moveDir));
        }
    }

    /// <summary>
    /// Deals the shooter's damage; a kind that does something else on arrival overrides it.
    /// </summary>
    protected virtual void HitTarget() {
        target.Damage(this, damageInfo);
    }

    public Vector3 GetPosition() {
        return transform.position;
    }

    public bool IsFromEnemy() {
        return isFromEnemy;
    }

    public bool CanBeCountered() {
        return !countered;
    }

    public void GetCountered() {
        countered = true;
        moveDir = -moveDir;
    }

}
