// Stand-in for UnityEngine.UI.Text: keeps the text a person would read; nothing is drawn.
namespace UnityEngine.UI {
    public class Text : MaskableGraphic {
        public string text = "";
        public Font font;
    }
}
