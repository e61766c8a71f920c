// Stand-in for UnityEngine.UI.RawImage: keeps the texture and colour it would show; nothing is drawn.
namespace UnityEngine.UI {
    public class RawImage : MaskableGraphic {
        public Texture texture;
        public Rect uvRect = new Rect(0f, 0f, 1f, 1f);
    }
}
