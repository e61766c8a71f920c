// Stand-in for UnityEngine.Application: Quit asks the host loop to stop; data folder from GAME_DATA_DIR.
using System.IO;

namespace UnityEngine {
    public static class Application {
        public static void Quit() { EngineLoop.RequestQuit(); }

        /// The folder named by the environment variable GAME_DATA_DIR, else a folder in the temp directory; created on first use.
        public static string persistentDataPath {
            get {
                string path = System.Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                if (string.IsNullOrEmpty(path)) path = Path.Combine(Path.GetTempPath(), "game-data");
                Directory.CreateDirectory(path);
                return path;
            }
        }
    }
}
