// Stand-in for UnityEngine.SpriteRenderer: keeps sprite, colour and flips; nothing is drawn.
namespace UnityEngine {
    public class SpriteRenderer : Renderer {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX;
        public bool flipY;
    }
}
