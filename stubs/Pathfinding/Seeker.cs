// Stand-in for the A* Pathfinding Project's Seeker: no graph is searched, a path is the straight line from start to end.
using UnityEngine;

namespace Pathfinding {
    public class Seeker : MonoBehaviour {
        /// Computes the path and calls back with it right away.
        public Path StartPath(Vector3 start, Vector3 end, OnPathDelegate callback = null) {
            Path path = new Path();
            path.vectorPath.Add(start);
            path.vectorPath.Add(end);
            if (callback != null) callback(path);
            return path;
        }
    }
}
