// Stand-in for UnityEngine.Material: keeps its colours and texture; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine {
    public class Material : Object {
        private readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        public Texture mainTexture;
        /// The renderer this material was copied for by Renderer.material.
        internal Renderer owner;

        public Material(Shader shader) {
            name = shader != null ? shader.name : "";
            colors["_Color"] = Color.white;
        }

        public Material(Material source) {
            name = source.name;
            colors = new Dictionary<string, Color>(source.colors);
            mainTexture = source.mainTexture;
        }

        public Color color { get => colors["_Color"]; set => SetColor("_Color", value); }

        public void SetColor(string name, Color value) { colors[name] = value; }
    }
}
