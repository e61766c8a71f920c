// Stand-in for UnityEngine.Camera: keeps its settings and render target; renders nothing.
namespace UnityEngine {
    public class Camera : Behaviour {
        public float orthographicSize = 5f;
        public RenderTexture targetTexture;
    }
}
