using System.Collections.Generic;
using Pathfinding;
using UnityEngine;

/// <summary>
/// Walks its object along a path to a destination at its speed and calls back on arrival. A new
/// move or a stop drops the pending arrival callback.
/// </summary>
[RequireComponent(typeof(Seeker))]
public class UnitWalker : MonoBehaviour {

    public delegate void DelOnPathCalculated(Path p);
    public delegate void DelOnSetNewFinalPathPosition(Vector3 lastFinalPathPosition, Vector3 newFinalPathPosition);

    /// <summary>
    /// Raised whenever a new path ends somewhere other than the last one.
    /// </summary>
    public DelOnSetNewFinalPathPosition OnSetNewFinalPathPosition;

    private float speed;
    private List<Vector3> pathList;
    private int pathIndex;
    private Vector3 finalPathPosition;
    private MyUtils.DelVoid onArrival;
    private Vector3 lastMoveDir = new Vector3(0, -1);
    private float lastPathTime;

    private void Update() {
        if (pathList == null) {
            return;
        }
        float moveLeft = speed * Time.deltaTime;
        while (moveLeft > 0f && pathIndex < pathList.Count) {
            Vector3 toPoint = pathList[pathIndex] - transform.position;
            float distance = toPoint.magnitude;
            if (distance > 0f) {
                lastMoveDir = toPoint / distance;
            }
            if (distance <= moveLeft) {
                transform.position = pathList[pathIndex];
                moveLeft -= distance;
                pathIndex++;
            } else {
                transform.position += lastMoveDir * moveLeft;
                moveLeft = 0f;
            }
        }
        if (pathIndex >= pathList.Count) {
            MyUtils.DelVoid arrived = onArrival;
            StopMoving();
            // A unit killed earlier this frame must not be sent back to work by its arrival.
            ITargetable owner = GetComponent<ITargetable>();
            if (arrived != null && (owner == null || !owner.IsDead())) {
                arrived();
            }
        }
    }

    /// <summary>
    /// Asks for a path now and walks it; onPathCalculated gets the path before walking starts.
    /// </summary>
    public void MoveToImmediate(Vector3 position, MyUtils.DelVoid onArrival = null, DelOnPathCalculated onPathCalculated = null) {
        this.onArrival = onArrival;
        lastPathTime = Time.time;
        GetComponent<Seeker>().StartPath(transform.position, position, delegate (Path p) {
            if (p.error || p.vectorPath.Count == 0) {
                return;
            }
            pathList = p.vectorPath;
            pathIndex = 0;
            if (onPathCalculated != null) {
                onPathCalculated(p);
            }
            Vector3 lastFinalPathPosition = finalPathPosition;
            finalPathPosition = pathList[pathList.Count - 1];
            if (finalPathPosition != lastFinalPathPosition && OnSetNewFinalPathPosition != null) {
                OnSetNewFinalPathPosition(lastFinalPathPosition, finalPathPosition);
            }
        });
    }

    /// <summary>
    /// Re-paths unless it is already walking to that very position.
    /// </summary>
    public void MoveTo(Vector3 position, MyUtils.DelVoid onArrival = null, DelOnPathCalculated onPathCalculated = null) {
        if (!IsWalking() || position != finalPathPosition) {
            MoveToImmediate(position, onArrival, onPathCalculated);
        }
    }

    /// <summary>
    /// Re-paths only when standing, or when the position is more than 5 from where the path ends.
    /// </summary>
    public void MoveToTestDistance(Vector3 position, MyUtils.DelVoid onArrival = null, DelOnPathCalculated onPathCalculated = null) {
        if (!IsWalking() || Vector3.Distance(position, finalPathPosition) > 5f) {
            MoveToImmediate(position, onArrival, onPathCalculated);
        }
    }

    /// <summary>
    /// Re-paths when standing, or at most every 200 ms while walking.
    /// </summary>
    public void MoveTo200ms(Vector3 position, MyUtils.DelVoid onArrival) {
        if (!IsWalking() || Time.time - lastPathTime >= .2f) {
            MoveToImmediate(position, onArrival);
        }
    }

    public void StopMoving() {
        pathList = null;
        onArrival = null;
    }

    public bool IsWalking() {
        return pathList != null;
    }

    public void SetSpeed(float speed) {
        this.speed = speed;
    }

    public float GetSpeed() {
        return speed;
    }

    public Vector3 GetLastMoveDir() {
        return lastMoveDir;
    }

    public Vector3 GetFinalPathPosition() {
        return finalPathPosition;
    }

}
