// Stand-in for UnityEngine.MeshRenderer: a Renderer for the mesh of the MeshFilter beside it; nothing is drawn.
namespace UnityEngine {
    public class MeshRenderer : Renderer {
    }
}
