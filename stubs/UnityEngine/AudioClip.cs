// Stand-in for UnityEngine.AudioClip: a silent clip that has a name and a length.
namespace UnityEngine {
    public class AudioClip : Object {
        /// Length in seconds.
        public float length { get; private set; }

        internal AudioClip(float length) { this.length = length; }
    }
}
