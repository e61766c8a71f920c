// Stand-in for UnityEngine.Debug: each log call prints one line to the console.
namespace UnityEngine {
    public static class Debug {
        public static void Log(object message) { System.Console.WriteLine(Text(message)); }
        public static void LogWarning(object message) { System.Console.WriteLine("[warning] " + Text(message)); }
        public static void LogError(object message) { System.Console.WriteLine("[error] " + Text(message)); }

        private static string Text(object message) => message == null ? "Null" : message.ToString();
    }
}
