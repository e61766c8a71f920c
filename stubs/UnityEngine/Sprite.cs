// Stand-in for UnityEngine.Sprite: a named image asset; nothing is drawn.
namespace UnityEngine {
    public class Sprite : Object {
        internal Sprite() { }
    }
}
