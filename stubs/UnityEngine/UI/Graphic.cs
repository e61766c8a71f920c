// Stand-in for UnityEngine.UI.Graphic and MaskableGraphic: a UI element's colour; nothing is drawn.
namespace UnityEngine.UI {
    public abstract class Graphic : MonoBehaviour {
        public Color color = Color.white;
    }

    public abstract class MaskableGraphic : Graphic {
    }
}
