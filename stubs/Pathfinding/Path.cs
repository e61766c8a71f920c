// Stand-in for the A* Pathfinding Project's Path: the points of a computed route.
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding {
    public class Path {
        public List<Vector3> vectorPath = new List<Vector3>();
        public bool error;
    }

    public delegate void OnPathDelegate(Path p);
}
