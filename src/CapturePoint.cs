using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A point on the battle map owned by one side. When only the other side stands inside its radius
/// it is captured over a few seconds and changes owner (CapturePointTaken is broadcast); with
/// nobody of the other side inside, the capture falls back.
/// </summary>
public class CapturePoint : MonoBehaviour {

    private const float CAPTURE_RADIUS = 30f;
    private const float CAPTURE_TIME = 5f;

    public static List<CapturePoint> instanceList;

    public bool isEnemy;
    public List<Vector3> roamPositions;
    private float captureProgress;
    private int attackerCount;

    public static void Init_Static() {
        instanceList = new List<CapturePoint>();
    }

    private void Awake() {
        instanceList.Add(this);
        roamPositions = Headquarters.GetRing(GetPosition(), 4, 20f);
    }

    private void Update() {
        attackerCount = CountAliveInside(!isEnemy);
        int defenderCount = CountAliveInside(isEnemy);
        if (attackerCount > 0 && defenderCount == 0) {
            captureProgress += Time.deltaTime / CAPTURE_TIME;
            if (captureProgress >= 1f) {
                captureProgress = 0f;
                isEnemy = !isEnemy;
                Event_Speaker.Broadcast(Event_Trigger.CapturePointTaken, this);
            }
        } else if (attackerCount == 0) {
            captureProgress = Mathf.Max(0f, captureProgress - Time.deltaTime / CAPTURE_TIME);
        }
    }

    private int CountAliveInside(bool teamIsEnemy) {
        int count = 0;
        foreach (ITargetable targetable in Unit.GetUnitsInsideAoeArea(GetPosition(), CAPTURE_RADIUS, teamIsEnemy)) {
            if (!targetable.IsDead()) count++;
        }
        return count;
    }

    public bool IsEnemy() {
        return isEnemy;
    }

    /// <summary>
    /// The other side is inside or has started taking it.
    /// </summary>
    public bool NeedsDefending() {
        return attackerCount > 0 || captureProgress > 0f;
    }

    public Vector3 GetPosition() {
        return transform.position;
    }

}
