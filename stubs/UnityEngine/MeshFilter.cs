// Stand-in for UnityEngine.MeshFilter: holds the mesh a MeshRenderer would draw.
namespace UnityEngine {
    public class MeshFilter : Component {
        public Mesh mesh;
    }
}
