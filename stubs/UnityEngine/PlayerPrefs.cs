// Stand-in for UnityEngine.PlayerPrefs: typed values kept in a key=value file in Application.persistentDataPath.
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine {
    public static class PlayerPrefs {
        private static Dictionary<string, object> values;
        private static string loadedFrom;

        private static Dictionary<string, object> Values {
            get {
                string file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");
                if (values != null && file == loadedFrom) return values;
                values = new Dictionary<string, object>();
                loadedFrom = file;
                if (File.Exists(file)) {
                    foreach (string line in File.ReadAllLines(file)) {
                        // type:key=value, with key and value escaped
                        int colon = line.IndexOf(':'), eq = line.IndexOf('=');
                        if (colon < 0 || eq < colon) continue;
                        string key = System.Uri.UnescapeDataString(line.Substring(colon + 1, eq - colon - 1));
                        string text = System.Uri.UnescapeDataString(line.Substring(eq + 1));
                        switch (line.Substring(0, colon)) {
                            case "int": values[key] = int.Parse(text, CultureInfo.InvariantCulture); break;
                            case "float": values[key] = float.Parse(text, CultureInfo.InvariantCulture); break;
                            default: values[key] = text; break;
                        }
                    }
                }
                return values;
            }
        }

        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => Values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;

        /// <summary>
        /// Each setter here writes the file at once, and so does DeleteAll; Unity keeps changes in
        /// memory and writes them to disk only on Save or when the application quits.
        /// </summary>
        public static void SetInt(string key, int value) { Values[key] = value; Save(); }
        public static void SetFloat(string key, float value) { Values[key] = value; Save(); }
        public static void SetString(string key, string value) { Values[key] = value; Save(); }
        public static void DeleteAll() { Values.Clear(); Save(); }

        public static void Save() {
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, object> pair in Values) {
                string type = pair.Value is int ? "int" : pair.Value is float ? "float" : "string";
                string text = pair.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : System.Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
                lines.Add(type + ":" + System.Uri.EscapeDataString(pair.Key) + "=" + System.Uri.EscapeDataString(text));
            }
            File.WriteAllLines(loadedFrom, lines);
        }
    }
}
