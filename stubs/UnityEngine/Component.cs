// Stand-in for UnityEngine.Component and Behaviour: a part of a GameObject; a Behaviour can be enabled or disabled.
namespace UnityEngine {
    public class Component : Object {
        internal GameObject gameObjectValue;

        public GameObject gameObject => gameObjectValue;
        public Transform transform => gameObjectValue?.transform;
        public override string name { get { return gameObjectValue.name; } set { gameObjectValue.name = value; } }

        public T GetComponent<T>() => gameObjectValue.GetComponent<T>();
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
