// Stand-in for UnityEngine.SceneManagement: a scene is a builder the host registered with EngineLoop.RegisterScene.
namespace UnityEngine.SceneManagement {
    public struct Scene {
        public string name { get; internal set; }
    }

    public static class SceneManager {
        public static Scene GetActiveScene() => new Scene { name = EngineLoop.activeScene };

        /// Switches at the end of the frame.
        public static void LoadScene(string sceneName) {
            EngineLoop.pendingScene = sceneName;
        }

        /// Progress reaches 0.9 over two frames; the switch waits for allowSceneActivation.
        public static AsyncOperation LoadSceneAsync(string sceneName) {
            var op = new AsyncOperation { sceneName = sceneName };
            EngineLoop.asyncLoads.Add(op);
            return op;
        }
    }
}

namespace UnityEngine {
    public class AsyncOperation : YieldInstruction {
        internal string sceneName;
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }
}
