// Stand-in for UnityEngine.Object: destroyed objects compare equal to null; Destroy is deferred; Instantiate deep-copies.
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
    public class Object {
        internal bool destroyed;
        private string objectName = "";
        private static int lastId;
        private int instanceId = ++lastId;

        public virtual string name { get { return objectName; } set { objectName = value; } }

        public int GetInstanceID() => instanceId;

        public override string ToString() => name + " (" + GetType().FullName + ")";

        private static bool IsNull(Object o) => (object)o == null || o.destroyed;

        public static bool operator ==(Object a, Object b) {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);

        /// Takes effect at the end of the frame (or once t more seconds of scaled time have passed).
        public static void Destroy(Object obj, float t = 0f) {
            if (IsNull(obj)) return;
            EngineLoop.ScheduleDestroy(obj, t);
        }

        /// Marks the root object of target to survive scene loads.
        public static void DontDestroyOnLoad(Object target) {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // On a child object this marks its root. Unity instead warns that DontDestroyOnLoad
            // works only on root GameObjects and does not apply it.
            if (go != null) go.transform.root.gameObject.dontDestroyOnLoad = true;
        }

        public static T Instantiate<T>(T original) where T : Object => Clone(original, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Clone(original, (position, rotation));

        private static T Clone<T>(T original, (Vector3 pos, Quaternion rot)? place) where T : Object {
            GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null) {
                // An asset gets a shallow copy, so reference fields are shared. SetColor on a
                // cloned Material also changes the source's colours, whereas Unity's copy is
                // independent.
                Object asset = (Object)original.MemberwiseClone();
                asset.name = original.name + "(Clone)";
                asset.instanceId = ++lastId;
                return (T)asset;
            }
            var map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(srcGo, map);
            copy.name = srcGo.name + "(Clone)";
            foreach (var pair in map) {
                if (pair.Key is Component c && !(c is Transform)) CopyFields((Component)pair.Value, c, map);
            }
            if (place.HasValue) {
                copy.transform.position = place.Value.pos;
                copy.transform.rotation = place.Value.rot;
            }
            EngineLoop.RegisterTree(copy);
            EngineLoop.UpdateActivation(copy);
            return (T)map[original];
        }

        private static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map) {
            GameObject go = new GameObject(src.name, src.transform is RectTransform, false);
            go.layer = src.layer;
            go.activeSelfValue = src.activeSelf;
            go.transform.CopyLocalFrom(src.transform);
            map[src] = go;
            map[src.transform] = go.transform;
            foreach (Component c in src.components) {
                if (c is Transform) continue;
                Component cc = (Component)System.Activator.CreateInstance(c.GetType(), true);
                go.Attach(cc);
                if (c is Behaviour b) ((Behaviour)cc).enabledValue = b.enabledValue;
                map[c] = cc;
            }
            foreach (Transform child in src.transform) {
                CopyTree(child.gameObject, map).transform.SetParent(go.transform, false);
            }
            return go;
        }

        /// Copies the fields declared below Behaviour/Component; engine objects inside the copied tree are re-pointed.
        /// Lists and arrays get their own copy; other objects the fresh component already built itself are kept.
        private static void CopyFields(Component dst, Component src, Dictionary<Object, Object> map) {
            // Private fields are copied whether serialized or not. Unity copies only serialized
            // fields, such as public ones and those marked SerializeField.
            for (System.Type t = src.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType) {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    object v = f.GetValue(src);
                    if (v is Object o) {
                        v = Remap(o, map);
                    } else if (v is System.Array arr) {
                        var na = (System.Array)arr.Clone();
                        for (int i = 0; i < na.Length; i++) if (na.GetValue(i) is Object e) na.SetValue(Remap(e, map), i);
                        v = na;
                    } else if (v is IList list && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>)) {
                        var nl = (IList)System.Activator.CreateInstance(v.GetType());
                        foreach (object e in list) nl.Add(e is Object eo ? Remap(eo, map) : e);
                        v = nl;
                    } else if (v != null && !(v is string) && !f.FieldType.IsValueType && f.GetValue(dst) != null) {
                        continue;
                    }
                    f.SetValue(dst, v);
                }
            }
        }

        private static Object Remap(Object o, Dictionary<Object, Object> map) => map.TryGetValue(o, out Object c) ? c : o;
    }
}
