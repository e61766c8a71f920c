// Stand-in for UnityEngine.Transform and RectTransform: hierarchy, position = parent position + localPosition; rotation and scale stored.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
    public class Transform : Component, IEnumerable {
        internal Transform parentValue;
        internal readonly List<Transform> children = new List<Transform>();
        private Vector3 localPositionValue = Vector3.zero;
        private Quaternion localRotationValue = Quaternion.identity;
        private Vector3 localScaleValue = Vector3.one;

        internal Transform() { }

        public Vector3 localPosition { get { return localPositionValue; } set { localPositionValue = value; } }
        public Vector3 position {
            // Only the parent's position is added; Unity also applies the parent's rotation and
            // scale when converting between local and world position, in both the getter and the
            // setter.
            get { return (object)parentValue == null ? localPositionValue : parentValue.position + localPositionValue; }
            set { localPositionValue = (object)parentValue == null ? value : value - parentValue.position; }
        }
        /// <summary>
        /// This stub returns and sets the local rotation, even under a parent; in Unity, rotation
        /// is the world rotation, the parent's rotation combined with the local one.
        /// </summary>
        public Quaternion rotation { get { return localRotationValue; } set { localRotationValue = value; } }
        public Vector3 localEulerAngles { get { return localRotationValue.eulerAngles; } set { localRotationValue = Quaternion.Euler(value); } }
        public Vector3 localScale { get { return localScaleValue; } set { localScaleValue = value; } }

        public Transform parent { get { return parentValue; } set { SetParent(value, true); } }
        public Transform root { get { Transform t = this; while ((object)t.parentValue != null) t = t.parentValue; return t; } }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform p) { SetParent(p, true); }

        /// With worldPositionStays the world position is kept; otherwise the local one.
        public void SetParent(Transform p, bool worldPositionStays) {
            if (p == null) p = null; // a destroyed parent counts as none
            Vector3 world = position;
            if ((object)parentValue != null) parentValue.children.Remove(this);
            parentValue = p;
            if ((object)p != null) p.children.Add(this);
            if (worldPositionStays) position = world;
            if (gameObject.registered) EngineLoop.UpdateActivation(gameObject);
        }

        /// A direct child by name, or a path of names "a/b"; null if missing.
        public Transform Find(string n) {
            Transform t = this;
            foreach (string part in n.Split('/')) {
                Transform next = null;
                foreach (Transform c in t.children) if (c.name == part) { next = c; break; }
                if (next == null) return null;
                t = next;
            }
            return t;
        }

        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        internal virtual void CopyLocalFrom(Transform src) {
            localPositionValue = src.localPositionValue;
            localRotationValue = src.localRotationValue;
            localScaleValue = src.localScaleValue;
        }

        /// Puts t (a RectTransform) in this Transform's place in the object and the hierarchy.
        internal void ReplaceWith(Transform t) {
            t.CopyLocalFrom(this);
            t.parentValue = parentValue;
            if ((object)parentValue != null) parentValue.children[parentValue.children.IndexOf(this)] = t;
            foreach (Transform c in children) c.parentValue = t;
            t.children.AddRange(children);
            children.Clear();
            gameObject.Attach(t);
            destroyed = true;
        }
    }

    public sealed class RectTransform : Transform {
        public Vector2 anchoredPosition { get; set; } = Vector2.zero;
        public Vector2 sizeDelta { get; set; } = Vector2.zero;
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);

        /// Lower-left corner relative to the lower-left anchor; setting it moves that corner only (Unity's relation).
        public Vector2 offsetMin {
            get { return new Vector2(anchoredPosition.x - sizeDelta.x * pivot.x, anchoredPosition.y - sizeDelta.y * pivot.y); }
            set {
                Vector2 d = value - offsetMin;
                sizeDelta = sizeDelta - d;
                anchoredPosition = anchoredPosition + new Vector2(d.x * (1f - pivot.x), d.y * (1f - pivot.y));
            }
        }

        /// Upper-right corner relative to the upper-right anchor; setting it moves that corner only.
        public Vector2 offsetMax {
            get { return new Vector2(anchoredPosition.x + sizeDelta.x * (1f - pivot.x), anchoredPosition.y + sizeDelta.y * (1f - pivot.y)); }
            set {
                Vector2 d = value - offsetMax;
                sizeDelta = sizeDelta + d;
                anchoredPosition = anchoredPosition + new Vector2(d.x * pivot.x, d.y * pivot.y);
            }
        }

        internal override void CopyLocalFrom(Transform src) {
            base.CopyLocalFrom(src);
            if (src is RectTransform r) {
                anchoredPosition = r.anchoredPosition; sizeDelta = r.sizeDelta;
                pivot = r.pivot;
            }
        }
    }
}
