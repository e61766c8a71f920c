using UnityEngine;

/// <summary>
/// Where on the map a unit may stop: not on a spot where another unit already stands stopped, so
/// that units crowding a target spread around it instead.
/// </summary>
public static class CameraMap {

    public const float STOP_DISTANCE = 6f;

    /// <summary>
    /// A spot a unit means to go to.
    /// </summary>
    public static bool CanStopHereG(Vector3 pos) {
        return !IsStoppedUnitNear(pos);
    }

    /// <summary>
    /// The spot the asking unit is on; it has cleared its own stopped flag before asking.
    /// </summary>
    public static bool CanStopHereR(Vector3 pos) {
        return !IsStoppedUnitNear(pos);
    }

    private static bool IsStoppedUnitNear(Vector3 pos) {
        foreach (Unit unit in Unit.GetFullUnitList()) {
            if (Vector3.Distance(unit.GetPosition(), pos) < STOP_DISTANCE && unit.transform.Find("VisualUnit_Stopped").gameObject.activeSelf) {
                return true;
            }
        }
        return false;
    }

}
