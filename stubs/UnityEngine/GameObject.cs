// Stand-in for UnityEngine.GameObject: a named holder of components with a Transform and an active flag.
using System.Collections.Generic;

namespace UnityEngine {
    public sealed class GameObject : Object {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;
        internal bool registered;
        internal bool dontDestroyOnLoad;
        /// <summary>
        /// A plain field with no range check, unlike Unity, whose layer setter rejects values
        /// outside 0 to 31 with an error.
        /// </summary>
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, new System.Type[0]) { }
        public GameObject(string name, params System.Type[] components) : this(name, System.Array.IndexOf(components, typeof(RectTransform)) >= 0, true) {
            foreach (System.Type t in components) {
                if (t != typeof(Transform) && t != typeof(RectTransform)) AddComponent(t);
            }
        }

        internal GameObject(string name, bool rect, bool register) {
            this.name = name;
            Attach(rect ? new RectTransform() : new Transform());
            if (register) EngineLoop.RegisterTree(this);
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public bool activeSelf => activeSelfValue;
        public bool activeInHierarchy => activeSelfValue && ((object)transform.parentValue == null || transform.parentValue.gameObject.activeInHierarchy);

        public void SetActive(bool value) {
            if (value == activeSelfValue) return;
            activeSelfValue = value;
            EngineLoop.UpdateActivation(this);
        }

        internal void Attach(Component c) {
            c.gameObjectValue = this;
            if (c is Transform && components.Count > 0) components[0] = c; else components.Add(c);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// Adds the components named by RequireComponent first; runs Awake (and OnEnable) at once if the object is active.
        public Component AddComponent(System.Type type) {
            if (type == typeof(Transform)) return transform;
            if (type == typeof(RectTransform)) {
                if (!(transform is RectTransform)) transform.ReplaceWith(new RectTransform());
                return transform;
            }
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true)) {
                foreach (System.Type rt in req.types) if (GetComponent(rt) == null) AddComponent(rt);
            }
            Component c = (Component)System.Activator.CreateInstance(type, true);
            Attach(c);
            if (registered) {
                if (c is MonoBehaviour mb) EngineLoop.behaviours.Add(mb);
                EngineLoop.UpdateActivation(this);
            }
            return c;
        }

        public T GetComponent<T>() {
            foreach (Component c in components) if (c is T t && !c.destroyed) return t;
            return default(T);
        }

        public Component GetComponent(System.Type type) {
            foreach (Component c in components) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            return null;
        }
    }
}
