// Stand-in for UnityEngine.Renderer: keeps the state the code reads (enabled, materials, sorting order); nothing is drawn.
namespace UnityEngine {
    public class Renderer : Component {
        public bool enabled = true;
        public int sortingOrder;
        private Material sharedMaterial;

        /// This renderer's own copy of its material, made on first use, as in Unity.
        public Material material {
            get {
                if (sharedMaterial != null && sharedMaterial.owner != this) {
                    sharedMaterial = new Material(sharedMaterial);
                    sharedMaterial.owner = this;
                }
                return sharedMaterial;
            }
            set { sharedMaterial = value; }
        }
    }
}
