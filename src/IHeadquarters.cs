using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A side's headquarters: where its units defend, roam and idle, and its capture points.
/// </summary>
public interface IHeadquarters {

    Vector3 GetDefenderPosition(Unit unit);
    Vector3 GetRoamPosition(Unit unit, bool firstRequest);
    Vector3 GetWildernessPosition(Unit unit);
    List<Vector3> GetWildernessRoamPositionList();
    List<Vector3> GetIdlePositionList();
    List<CapturePoint> GetCapturePointList();

}
