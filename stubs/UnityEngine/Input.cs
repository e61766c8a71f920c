// Stand-in for UnityEngine.Input: the keys the host fed through EngineLoop.Press/Hold/Release for this frame.
using System.Collections.Generic;

namespace UnityEngine {
    public static class Input {
        internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);
        public static bool anyKeyDown => down.Count > 0;
    }
}
