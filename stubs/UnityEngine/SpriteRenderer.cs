// Stand-in for UnityEngine.SpriteRenderer: keeps sprite and colour; nothing is drawn.
namespace UnityEngine {
    public class SpriteRenderer : Renderer {
        public Sprite sprite;
        public Color color = Color.white;
    }
}
