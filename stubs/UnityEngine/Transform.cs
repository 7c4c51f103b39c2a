// Stand-in for UnityEngine (Unity 4 engine API): Component, Behaviour, Transform (hierarchy, positions).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
    public class Component : Object {
        internal GameObject ueGo;
        internal bool ueAutoAdded;            // added by RequireComponent; a prefab's entry of that type reuses it

        public GameObject gameObject { get { return ueGo; } }
        public Transform transform { get { return ueGo?.transform; } }
        public override string name { get { return ueGo?.name; } set { if (!(ueGo is null)) ueGo.name = value; } }
        public string tag { get { return ueGo.tag; } set { ueGo.tag = value; } }

        public T GetComponent<T>() { return ueGo.GetComponent<T>(); }
        public Component GetComponent(Type type) { return ueGo.GetComponent(type); }
        public T[] GetComponentsInChildren<T>() { return ueGo.GetComponentsInChildren<T>(false); }

        public void SendMessage(string methodName) { ueGo.SendMessage(methodName); }

        // Unity 4 shortcut properties.
        public Renderer renderer { get { return ueGo.GetComponent<Renderer>(); } }
        public Rigidbody2D rigidbody2D { get { return ueGo.GetComponent<Rigidbody2D>(); } }
        public Collider2D collider2D { get { return ueGo.GetComponent<Collider2D>(); } }
        public ParticleSystem particleSystem { get { return ueGo.GetComponent<ParticleSystem>(); } }
        public Animation animation { get { return ueGo.GetComponent<Animation>(); } }

        // Engine components (Animation, ParticleSystem) start playing here when enabled.
        internal virtual void OnEngineEnable() { }
    }

    public class Behaviour : Component {
        [SerializeField] bool m_Enabled = true;
        internal bool ueEnabled { get { return m_Enabled; } }
        public bool enabled {
            get { return m_Enabled; }
            set {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (!(ueGo is null) && ueGo.ueInScene && !ueDestroyed && ueGo.activeInHierarchy) PlayerLoop.EnabledChanged(this, value);
            }
        }
        public bool isActiveAndEnabled { get { return m_Enabled && !(ueGo is null) && ueGo.activeInHierarchy; } }
    }

    public class Transform : Component {
        internal Transform ueParent;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 m_LocalPosition;
        Quaternion m_LocalRotation = Quaternion.identity;
        Vector3 m_LocalScale = Vector3.one;

        internal Transform() { }

        public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
        public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }
        public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }

        // World position is the parent's world position plus localPosition (no rotation or scale).
        public Vector3 position {
            get {
                Vector3 p = m_LocalPosition;
                for (Transform t = ueParent; !(t is null); t = t.ueParent) p += t.m_LocalPosition;
                return p;
            }
            set { m_LocalPosition = ueParent is null ? value : value - ueParent.position; }
        }
        public Quaternion rotation {
            get { return ueParent is null ? m_LocalRotation : ueParent.rotation * m_LocalRotation; }
            set { m_LocalRotation = ueParent is null ? value : Quaternion.Inverse(ueParent.rotation) * value; }
        }
        /// <summary>
        /// Multiplies the local scales of the chain axis by axis and ignores every rotation. Unity
        /// builds lossyScale from the world matrix, so with a rotated parent and uneven scale the
        /// two differ. For example, take a parent scaled (2, 1, 1) and turned 90° about z. This
        /// stub gives a child of unit scale (2, 1, 1), while Unity gives about (1, 2, 1).
        /// </summary>
        public Vector3 lossyScale {
            get {
                Vector3 s = m_LocalScale;
                for (Transform t = ueParent; !(t is null); t = t.ueParent)
                    s = new Vector3(s.x * t.m_LocalScale.x, s.y * t.m_LocalScale.y, s.z * t.m_LocalScale.z);
                return s;
            }
        }

        // Space.Self: along the object's own axes.
        public void Translate(float x, float y, float z) { position += rotation * new Vector3(x, y, z); }

        // --- hierarchy ---
        public Transform parent { get { return ueParent; } set { SetParent(value, true); } }
        public Transform root { get { Transform t = this; while (!(t.ueParent is null)) t = t.ueParent; return t; } }
        public int childCount { get { return children.Count; } }
        public void SetParent(Transform parent, bool worldPositionStays) {
            if (ReferenceEquals(parent, ueParent)) return;
            for (Transform t = parent; !(t is null); t = t.ueParent)
                if (ReferenceEquals(t, this)) { Debug.LogError("Cannot make " + name + " a child of itself or of its descendant"); return; }
            bool was = ueGo.ueInScene && ueGo.activeInHierarchy;
            Vector3 wp = position, ws = lossyScale;
            Quaternion wr = rotation;
            AttachRaw(parent);
            if (worldPositionStays) {
                position = wp;
                rotation = wr;
                Vector3 ps = parent is null ? Vector3.one : parent.lossyScale;
                m_LocalScale = new Vector3(ps.x != 0 ? ws.x / ps.x : m_LocalScale.x, ps.y != 0 ? ws.y / ps.y : m_LocalScale.y, ps.z != 0 ? ws.z / ps.z : m_LocalScale.z);
            }
            if (ueGo.ueInScene && !ueGo.ueDestroyed) {
                bool now = ueGo.activeInHierarchy;
                if (was && !now) PlayerLoop.Deactivate(ueGo);
                else if (!was && now) PlayerLoop.Activate(ueGo);
            }
        }
        internal void AttachRaw(Transform parent) {
            if (!(ueParent is null)) ueParent.children.Remove(this);
            ueParent = parent;
            if (!(parent is null)) parent.children.Add(this);
        }

        public Transform GetChild(int index) {
            if (index < 0 || index >= children.Count) throw new UnityException("Transform child out of bounds");
            return children[index];
        }
        // Path of child names separated by "/", inactive children included.
        public Transform Find(string name) {
            Transform cur = this;
            foreach (string seg in name.Split('/')) {
                if (seg.Length == 0) continue;
                Transform next = null;
                foreach (Transform ch in cur.children)
                    if (!ch.ueGo.ueDestroyed && ch.ueGo.name == seg) { next = ch; break; }
                if (next is null) return null;
                cur = next;
            }
            return cur;
        }
        public Transform FindChild(string name) { return Find(name); }
    }

    public class UnityException : Exception {
        public UnityException(string message) : base(message) { }
    }
}
