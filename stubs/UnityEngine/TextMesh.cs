// Stand-in for UnityEngine.TextMesh: keeps the text a person would read in the world; nothing is drawn.
namespace UnityEngine {
    public class TextMesh : Component {
        public string text = "";
        public Color color = Color.white;
    }
}
