// Stand-in for UnityEngine.Texture: the size of an image asset; nothing is uploaded or drawn.
namespace UnityEngine {
    public class Texture : Object {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }
}
