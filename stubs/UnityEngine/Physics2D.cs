// Stand-in for UnityEngine.Physics2D: there is no physics engine and no collider exists, so a ray never hits.
namespace UnityEngine {
    public static class Physics2D {
        public const int DefaultRaycastLayers = ~(1 << 2);

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) {
            return new RaycastHit2D();
        }
    }

    public struct RaycastHit2D {
        public Collider2D collider;
        public Vector2 point;
        public Vector2 normal;
        public float distance;
        public Transform transform => collider != null ? collider.transform : null;

        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public class Collider2D : Behaviour {
    }
}
