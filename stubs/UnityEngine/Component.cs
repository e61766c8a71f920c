// Stand-in for UnityEngine.Component and Behaviour: a part of a GameObject; a Behaviour can be enabled or disabled.
namespace UnityEngine {
    public class Component : Object {
        internal GameObject gameObjectValue;

        public GameObject gameObject => gameObjectValue;
        public Transform transform => gameObjectValue?.transform;
        public override string name { get { return gameObjectValue.name; } set { gameObjectValue.name = value; } }

        public T GetComponent<T>() => gameObjectValue.GetComponent<T>();
        public Component GetComponent(System.Type type) => gameObjectValue.GetComponent(type);
        public T[] GetComponents<T>() => gameObjectValue.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObjectValue.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObjectValue.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => gameObjectValue.GetComponentInParent<T>();
    }

    public class Behaviour : Component {
        internal bool enabledValue = true;

        /// Disabling stops Update and LateUpdate and sends OnDisable; enabling sends OnEnable.
        public bool enabled {
            get { return enabledValue; }
            set {
                if (value == enabledValue) return;
                enabledValue = value;
                if (this is MonoBehaviour mb && gameObjectValue != null && gameObjectValue.registered) EngineLoop.UpdateState(mb);
            }
        }

        public bool isActiveAndEnabled => enabledValue && gameObjectValue != null && gameObjectValue.activeInHierarchy;
    }
}
