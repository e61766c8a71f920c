// Stand-in for UnityEngine.Resources: art and audio are not shipped, so Load gives a blank placeholder asset named after the path.
using System.Collections.Generic;

namespace UnityEngine {
    public static class Resources {
        private static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        /// Untyped load: audio folders (Music, Sound, Audio) give an AudioClip, anything else a Texture2D.
        public static Object Load(string path) {
            string folder = path.Split('/')[0].ToLowerInvariant();
            bool audio = folder.Contains("music") || folder.Contains("sound") || folder.Contains("audio");
            return Load(path, audio ? typeof(AudioClip) : typeof(Texture2D));
        }

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        /// The same asset for the same path and kind; null for a kind that has no placeholder.
        public static Object Load(string path, System.Type systemTypeInstance) {
            string key = systemTypeInstance.Name + ":" + path;
            if (loaded.TryGetValue(key, out Object asset) && asset != null) return asset;
            string name = path.Substring(path.LastIndexOf('/') + 1);
            if (systemTypeInstance == typeof(AudioClip)) {
                asset = new AudioClip(path.StartsWith("Music/") ? 60f : 1f);
            } else if (systemTypeInstance == typeof(Sprite)) {
                asset = new Sprite();
            } else if (systemTypeInstance == typeof(Texture2D) || systemTypeInstance == typeof(Texture) || systemTypeInstance == typeof(Object)) {
                asset = new Texture2D(1, 1);
            } else if (systemTypeInstance == typeof(Font)) {
                asset = new Font(name);
            } else {
                return null;
            }
            asset.name = name;
            loaded[key] = asset;
            return asset;
        }
    }
}
