using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A side's headquarters: its defenders stand and its units roam around it, attacking heroes of
/// the other side idle there, and in the wilderness its units roam a wide ring around it.
/// </summary>
public class Headquarters : MonoBehaviour, IHeadquarters {

    private static List<Headquarters> instanceList;

    public bool isEnemy;
    private List<Vector3> idlePositionList;
    private List<Vector3> wildernessRoamPositionList;

    public static void Init_Static() {
        instanceList = new List<Headquarters>();
    }

    private void Awake() {
        instanceList.Add(this);
        idlePositionList = GetRing(GetPosition(), 4, 30f);
        wildernessRoamPositionList = GetRing(GetPosition(), 6, 100f);
    }

    /// <summary>
    /// Points spread evenly on a circle around center.
    /// </summary>
    public static List<Vector3> GetRing(Vector3 center, int amount, float radius) {
        List<Vector3> ring = new List<Vector3>();
        for (int i = 0; i < amount; i++) {
            ring.Add(center + MyUtils.GetVectorFromAngle(i * 360 / amount) * radius);
        }
        return ring;
    }

    /// <summary>
    /// Null when that side has no headquarters.
    /// </summary>
    public static IHeadquarters GetHeadquarters(bool isEnemy) {
        foreach (Headquarters headquarters in instanceList) {
            if (headquarters.isEnemy == isEnemy) return headquarters;
        }
        return null;
    }

    public Vector3 GetPosition() {
        return transform.position;
    }

    /// <summary>
    /// The capture points this side owns now.
    /// </summary>
    public List<CapturePoint> GetCapturePointList() {
        List<CapturePoint> capturePointList = new List<CapturePoint>();
        foreach (CapturePoint capturePoint in CapturePoint.instanceList) {
            if (capturePoint.IsEnemy() == isEnemy) capturePointList.Add(capturePoint);
        }
        return capturePointList;
    }

    public List<Vector3> GetIdlePositionList() {
        return idlePositionList;
    }

    public List<Vector3> GetWildernessRoamPositionList() {
        return wildernessRoamPositionList;
    }

    /// <summary>
    /// Each defender keeps the same spot, picked by its id.
    /// </summary>
    public Vector3 GetDefenderPosition(Unit unit) {
        return idlePositionList[unit.GetUniqueId() % idlePositionList.Count];
    }

    public Vector3 GetWildernessPosition(Unit unit) {
        return wildernessRoamPositionList[unit.GetUniqueId() % wildernessRoamPositionList.Count];
    }

    /// <summary>
    /// Roaming goes between the idle spots and the roam spots of this side's capture points; the
    /// first spot is picked by id so that units spawned together spread out.
    /// </summary>
    public Vector3 GetRoamPosition(Unit unit, bool firstRequest) {
        List<Vector3> roamPositionList = new List<Vector3>(idlePositionList);
        foreach (CapturePoint capturePoint in GetCapturePointList()) {
            roamPositionList.AddRange(capturePoint.roamPositions);
        }
        if (firstRequest) return roamPositionList[unit.GetUniqueId() % roamPositionList.Count];
        return roamPositionList[Random.Range(0, roamPositionList.Count)];
    }

}
