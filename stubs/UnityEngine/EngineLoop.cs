// The host's hook into the engine stand-in, not part of Unity: scene builders, the frame loop, keys and a text screen.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;

namespace UnityEngine {
    public static class EngineLoop {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<AsyncOperation> asyncLoads = new List<AsyncOperation>();
        internal static string activeScene = "", pendingScene;
        private static readonly List<(Object obj, double at)> destroyQueue = new List<(Object, double)>();
        private static readonly Dictionary<string, System.Action> scenes = new Dictionary<string, System.Action>();
        private static List<(KeyCode key, int kind)> keyQueue = new List<(KeyCode, int)>();
        private const int KeyPress = 0, KeyHold = 1, KeyRelease = 2;

        private const int Awake = 0, OnEnable = 1, Start = 2, Update = 3, LateUpdate = 4, OnDisable = 5, OnDestroy = 6;
        private static readonly string[] messageNames = { "Awake", "OnEnable", "Start", "Update", "LateUpdate", "OnDisable", "OnDestroy" };
        private static readonly Dictionary<System.Type, MethodInfo[]> messageCache = new Dictionary<System.Type, MethodInfo[]>();

        public static bool QuitRequested { get; private set; }
        public static void RequestQuit() { QuitRequested = true; }

        public static void RegisterScene(string name, System.Action build) { scenes[name] = build; }

        /// Destroys the current scene's objects (not DontDestroyOnLoad ones) and runs the named builder now.
        public static void LoadSceneNow(string name) {
            pendingScene = null;
            SwitchScene(name);
        }

        public static void Press(KeyCode key) { keyQueue.Add((key, KeyPress)); }
        public static void Hold(KeyCode key) { keyQueue.Add((key, KeyHold)); }
        public static void Release(KeyCode key) { keyQueue.Add((key, KeyRelease)); }

        /// One frame: Start, Update, coroutines, LateUpdate, end-of-frame destroys and scene load, then the clock moves on.
        public static void Step(float deltaTime) {
            Time.unscaledDeltaTime = deltaTime;
            // Time.deltaTime is the host's step times timeScale with no upper cap, whereas Unity
            // limits it by Time.maximumDeltaTime.
            Time.deltaTime = deltaTime * Time.timeScale;
            var releases = new List<(KeyCode, int)>();
            foreach (var (key, kind) in keyQueue) {
                if (kind == KeyRelease) {
                    if (Input.held.Remove(key)) Input.up.Add(key);
                } else {
                    if (Input.held.Add(key)) Input.down.Add(key);
                    // Keys come from the host, not from a device as in Unity. A Press makes the
                    // key held and down for this Step only, and its Release is queued for the next
                    // Step, so GetKeyUp turns true one frame later. A Hold stays held until
                    // Release is called.
                    if (kind == KeyPress) releases.Add((key, KeyRelease));
                }
            }
            keyQueue = releases;

            MonoBehaviour[] list = behaviours.ToArray();
            foreach (MonoBehaviour mb in list) {
                if (!mb.destroyed && !mb.started && mb.isActiveAndEnabled) { mb.started = true; Send(mb, Start); }
            }
            foreach (MonoBehaviour mb in list) if (!mb.destroyed && mb.started && mb.isActiveAndEnabled) Send(mb, Update);
            foreach (Coroutine c in coroutines.ToArray()) {
                if (c.done || c.lastFrame == Time.frameCount) continue;
                if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) c.done = true;
                else if (c.Ready()) c.Advance();
            }
            foreach (MonoBehaviour mb in list) if (!mb.destroyed && mb.started && mb.isActiveAndEnabled) Send(mb, LateUpdate);

            for (int i = 0; i < destroyQueue.Count; i++) {
                if (destroyQueue[i].at > Time.timeDouble) continue;
                Object o = destroyQueue[i].obj;
                destroyQueue.RemoveAt(i--);
                DestroyNow(o);
            }
            string load = pendingScene;
            pendingScene = null;
            foreach (AsyncOperation op in asyncLoads.ToArray()) {
                if (op.progress >= 0.9f && op.allowSceneActivation) {
                    load = op.sceneName;
                    op.progress = 1f;
                    op.isDone = true;
                    asyncLoads.Remove(op);
                } else {
                    // Progress rises by a fixed 0.45 per Step, capped at 0.9, rather than
                    // following real loading work as in Unity. From 0 it reads 0.45 after the
                    // first Step and 0.9 after the second. The scene then activates on the third
                    // Step, if allowSceneActivation is set.
                    op.progress = Mathf.Min(0.9f, op.progress + 0.45f);
                }
            }
            if (load != null) SwitchScene(load);
            Prune();

            Time.timeDouble += Time.deltaTime;
            Time.unscaledTimeDouble += deltaTime;
            Time.frameCount++;
            Input.down.Clear();
            Input.up.Clear();
        }

        /// Every active object, one line each by its path, with what a person would see; objects showing nothing are left out.
        public static string Screen() {
            var sb = new StringBuilder();
            foreach (GameObject go in objects) {
                if (!go.destroyed && (object)go.transform.parentValue == null) Describe(go, go.name, sb);
            }
            return sb.ToString();
        }

        /// For tests: destroys every object (DontDestroyOnLoad ones too) and resets the clock and keys; scenes stay registered.
        public static void Reset() {
            foreach (GameObject go in objects.ToArray()) if (!go.destroyed && (object)go.transform.parentValue == null) DestroyNow(go);
            objects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            asyncLoads.Clear();
            destroyQueue.Clear();
            keyQueue.Clear();
            Input.held.Clear();
            Input.down.Clear();
            Input.up.Clear();
            pendingScene = null;
            activeScene = "";
            QuitRequested = false;
            Time.timeDouble = Time.unscaledTimeDouble = 0;
            Time.deltaTime = Time.unscaledDeltaTime = 0f;
            Time.timeScale = 1f;
            Time.frameCount = 0;
        }

        private static void SwitchScene(string name) {
            if (!scenes.TryGetValue(name, out System.Action build)) {
                System.Console.WriteLine("Scene '" + name + "' couldn't be loaded because it has not been registered");
                return;
            }
            foreach (GameObject go in objects.ToArray()) {
                if (!go.destroyed && (object)go.transform.parentValue == null && !go.dontDestroyOnLoad) DestroyNow(go);
            }
            Prune();
            activeScene = name;
            System.Console.WriteLine("[scene] " + name);
            build();
        }

        private static void Prune() {
            objects.RemoveAll(go => go.destroyed);
            behaviours.RemoveAll(mb => mb.destroyed);
            coroutines.RemoveAll(c => c.done);
        }

        private static void Describe(GameObject go, string path, StringBuilder sb) {
            if (!go.activeSelf) return;
            var parts = new List<string>();
            foreach (Component c in go.components) {
                if (c is Behaviour b && !b.enabled || c is Renderer r && !r.enabled) continue;
                switch (c) {
                    case UI.Text t: parts.Add("text=\"" + t.text?.Replace("\n", "\\n") + "\""); break;
                    case TextMesh tm: parts.Add("text=\"" + tm.text?.Replace("\n", "\\n") + "\""); break;
                    case UI.Image im: parts.Add("alpha=" + F(im.color.a) + (im.sprite != null ? " sprite=" + im.sprite.name : "")); break;
                    case UI.RawImage ri: parts.Add("alpha=" + F(ri.color.a) + " texture=" + (ri.texture != null ? ri.texture.name : "none")); break;
                    case SpriteRenderer sr: parts.Add("alpha=" + F(sr.color.a) + (sr.sprite != null ? " sprite=" + sr.sprite.name : "")); break;
                    case AudioSource a: parts.Add("clip=" + (a.clip != null ? a.clip.name : "none") + (a.isPlaying ? " playing" : " stopped") + " volume=" + F(a.volume)); break;
                    case RectTransform rt: if (rt.sizeDelta != Vector2.zero) parts.Add("size=(" + F(rt.sizeDelta.x) + "," + F(rt.sizeDelta.y) + ")"); break;
                }
                if (c is Renderer) parts.Add("pos=(" + F(go.transform.position.x) + "," + F(go.transform.position.y) + ")");
            }
            if (parts.Count > 0) sb.Append(path).Append("  ").Append(string.Join(" ", parts)).Append('\n');
            foreach (Transform child in go.transform.children) Describe(child.gameObject, path + "/" + child.name, sb);
        }

        private static string F(float v) => v.ToString("0.##", CultureInfo.InvariantCulture);

        internal static void RegisterTree(GameObject go) {
            go.registered = true;
            objects.Add(go);
            foreach (Component c in go.components) if (c is MonoBehaviour mb) behaviours.Add(mb);
            foreach (Transform child in go.transform.children) RegisterTree(child.gameObject);
        }

        /// Brings the object and its children in line with their active state: Awake, OnEnable, OnDisable.
        internal static void UpdateActivation(GameObject go) {
            if (!go.registered || go.destroyed) return;
            foreach (Component c in go.components.ToArray()) if (c is MonoBehaviour mb) UpdateState(mb);
            foreach (Transform child in go.transform.children.ToArray()) UpdateActivation(child.gameObject);
        }

        /// Awake once on the first activation; OnEnable/OnDisable as active-and-enabled changes; deactivation stops coroutines.
        internal static void UpdateState(MonoBehaviour mb) {
            if (mb.destroyed) return;
            if (!mb.awoken && mb.gameObject.activeInHierarchy) { mb.awoken = true; Send(mb, Awake); }
            bool on = !mb.destroyed && mb.isActiveAndEnabled;
            if (on && !mb.enableSent) { mb.enableSent = true; Send(mb, OnEnable); }
            else if (!on && mb.enableSent) { mb.enableSent = false; Send(mb, OnDisable); }
            if (!mb.gameObject.activeInHierarchy) mb.StopAllCoroutines();
        }

        internal static void ScheduleDestroy(Object obj, float t) { destroyQueue.Add((obj, Time.timeDouble + t)); }

        internal static void DestroyNow(Object obj) {
            if (obj.destroyed) return;
            switch (obj) {
                case GameObject go:
                    Transform p = go.transform.parentValue;
                    if ((object)p != null) p.children.Remove(go.transform);
                    DestroyTree(go);
                    break;
                case Transform t:
                    System.Console.WriteLine("Can't destroy Transform component of '" + t.name + "'. Destroy the game object instead.");
                    break;
                case Component c:
                    DestroyComponent(c);
                    c.gameObject.components.Remove(c);
                    break;
                default:
                    obj.destroyed = true;
                    break;
            }
        }

        private static void DestroyTree(GameObject go) {
            foreach (Component c in go.components.ToArray()) DestroyComponent(c);
            foreach (Transform child in go.transform.children.ToArray()) DestroyTree(child.gameObject);
            go.destroyed = true;
        }

        private static void DestroyComponent(Component c) {
            if (c is MonoBehaviour mb) {
                if (mb.enableSent) { mb.enableSent = false; Send(mb, OnDisable); }
                mb.StopAllCoroutines();
                if (mb.awoken) Send(mb, OnDestroy);
            }
            c.destroyed = true;
        }

        /// Calls a message found by name anywhere in the class chain, private or not; an IEnumerator result runs as a coroutine.
        private static void Send(MonoBehaviour mb, int message) {
            System.Type type = mb.GetType();
            if (!messageCache.TryGetValue(type, out MethodInfo[] methods)) {
                methods = new MethodInfo[messageNames.Length];
                for (int i = 0; i < methods.Length; i++) {
                    for (System.Type t = type; methods[i] == null && t != typeof(MonoBehaviour); t = t.BaseType) {
                        methods[i] = t.GetMethod(messageNames[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, System.Type.EmptyTypes, null);
                    }
                }
                messageCache[type] = methods;
            }
            if (methods[message] == null) return;
            try {
                if (methods[message].Invoke(mb, null) is IEnumerator routine) mb.StartCoroutine(routine);
            } catch (TargetInvocationException e) {
                LogException(e.InnerException);
            }
        }

        internal static void LogException(System.Exception e) {
            if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            System.Console.WriteLine("Exception: " + e);
        }
    }
}
