// Stand-in for UnityEngine.UI.RawImage: keeps the texture and colour it would show; nothing is drawn.
namespace UnityEngine.UI {
    public class RawImage : MaskableGraphic {
        public Texture texture;
    }
}
