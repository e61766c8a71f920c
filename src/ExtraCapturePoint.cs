using UnityEngine;

/// <summary>
/// A capture point outside the headquarters' plan, guarded by units of its own that roam around it.
/// </summary>
public class ExtraCapturePoint : CapturePoint {

    /// <summary>
    /// The first spot is picked by id so that the defenders spread out, later ones at random.
    /// </summary>
    public Vector3 GetRoamPosition(Unit unit, bool firstRequest) {
        if (firstRequest) return roamPositions[unit.GetUniqueId() % roamPositions.Count];
        return roamPositions[Random.Range(0, roamPositions.Count)];
    }

}
