// Stand-in for UnityEngine.Mesh: keeps vertices, uv and triangles; nothing is drawn.
namespace UnityEngine {
    public class Mesh : Object {
        public Vector3[] vertices = new Vector3[0];
        public Vector2[] uv = new Vector2[0];
        public int[] triangles = new int[0];
    }
}
