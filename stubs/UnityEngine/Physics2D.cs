// Stand-in for UnityEngine.Physics2D: there is no physics engine and no collider exists, so a ray never hits.
namespace UnityEngine {
    public static class Physics2D {
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = ~(1 << 2)) {
            return new RaycastHit2D();
        }
    }

    public struct RaycastHit2D {
        public Collider2D collider;
        public float distance;

        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public class Collider2D : Behaviour {
    }
}
