// Stand-in for UnityEngine (Unity 4 engine API): GameObject (components, activation, Find, SendMessage).
using System;
using System.Collections.Generic;

namespace UnityEngine {
    public sealed class GameObject : Object {
        internal readonly List<Component> components = new List<Component>();
        internal bool ueInScene;              // false for prefab templates (assets) and objects being built
        internal bool dontDestroyOnLoad;
        bool _activeSelf = true;
        readonly Transform _transform;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, true) { }
        internal GameObject(string name, bool ueInScene) {
            this.name = name;
            _transform = new Transform();
            _transform.ueGo = this;
            components.Add(_transform);
            this.ueInScene = ueInScene;
            if (ueInScene) PlayerLoop.objects.Add(this);
        }

        public Transform transform { get { return _transform; } }
        public GameObject gameObject { get { return this; } }
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }

        public bool activeSelf { get { return _activeSelf; } }
        internal bool activeSelfRaw { set { _activeSelf = value; } }
        public bool activeInHierarchy {
            get {
                for (Transform t = _transform; !(t is null); t = t.ueParent)
                    if (!t.ueGo._activeSelf) return false;
                return true;
            }
        }

        public void SetActive(bool value) {
            if (_activeSelf == value) return;
            if (!ueInScene || ueDestroyed) { _activeSelf = value; return; }
            bool was = activeInHierarchy;
            _activeSelf = value;
            bool now = activeInHierarchy;
            if (was == now) return;
            if (now) PlayerLoop.Activate(this); else PlayerLoop.Deactivate(this);
        }

        // --- components ---
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type componentType) {
            if (componentType == typeof(Transform)) return _transform;
            foreach (RequireComponent rc in componentType.GetCustomAttributes(typeof(RequireComponent), true)) {
                Type rt = rc.m_Type0;
                // Only the first type of each RequireComponent is added; Unity also adds the
                // second and third types the attribute can name.
                if (rt != null && !rt.IsAbstract && GetComponent(rt) is null) AddComponent(rt).ueAutoAdded = true;
            }
            return AttachNew(componentType, true);
        }

        internal Component AttachNew(Type t, bool lifecycle) {
            var c = (Component)Activator.CreateInstance(t, true);
            c.ueGo = this;
            if (c is MonoBehaviour mb) mb.ueMsgs = MessageTable.For(t);
            components.Add(c);
            if (ueInScene) {
                PlayerLoop.Register(c);
                if (lifecycle && activeInHierarchy) PlayerLoop.ActivateComponent(c);
            }
            return c;
        }

        public T GetComponent<T>() {
            foreach (Component c in components) if (c is T t && !c.ueDestroyed) return t;
            return default(T);
        }
        public Component GetComponent(Type type) {
            foreach (Component c in components) if (!c.ueDestroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T[] GetComponents<T>() {
            var r = new List<T>();
            foreach (Component c in components) if (c is T t && !c.ueDestroyed) r.Add(t);
            return r.ToArray();
        }
        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) {
            if (!includeInactive && !activeInHierarchy) return default(T);
            T own = GetComponent<T>();
            if (own != null) return own;
            foreach (Transform ch in _transform.children) {
                if (ch.ueGo.ueDestroyed || (!includeInactive && !ch.ueGo._activeSelf)) continue;
                T r = ch.ueGo.GetComponentInChildren<T>(includeInactive);
                if (r != null) return r;
            }
            return default(T);
        }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) {
            var r = new List<T>();
            if (includeInactive || activeInHierarchy) Collect(this, includeInactive, r);
            return r.ToArray();
        }
        static void Collect<T>(GameObject go, bool includeInactive, List<T> r) {
            foreach (Component c in go.components) if (c is T t && !c.ueDestroyed) r.Add(t);
            foreach (Transform ch in go._transform.children)
                if (!ch.ueGo.ueDestroyed && (includeInactive || ch.ueGo._activeSelf)) Collect(ch.ueGo, includeInactive, r);
        }

        // Unity 4 shortcut properties.
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Rigidbody2D rigidbody2D { get { return GetComponent<Rigidbody2D>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public AudioSource audio { get { return GetComponent<AudioSource>(); } }

        // --- messages --- (public or private methods; sent to disabled behaviours too, not to inactive objects)
        public void SendMessage(string methodName) { SendMessage(methodName, null); }
        public void SendMessage(string methodName, object value) {
            if (ueDestroyed || (ueInScene && !activeInHierarchy)) return;
            if (!PlayerLoop.SendToObject(this, methodName, value))
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        // --- finding (active scene objects only) ---
        public static GameObject Find(string name) {
            if (name == null) return null;
            if (name.IndexOf('/') < 0) {
                foreach (GameObject go in PlayerLoop.objects)
                    if (!go.ueDestroyed && go.name == name && go.activeInHierarchy) return go;
                return null;
            }
            bool rooted = name.StartsWith("/", StringComparison.Ordinal);
            string path = name.TrimStart('/');
            int slash = path.IndexOf('/');
            string first = slash < 0 ? path : path.Substring(0, slash);
            string rest = slash < 0 ? "" : path.Substring(slash + 1);
            foreach (GameObject go in PlayerLoop.objects) {
                if (go.ueDestroyed || go.name != first || (rooted && !(go._transform.ueParent is null))) continue;
                Transform t = rest.Length == 0 ? go._transform : go._transform.Find(rest);
                if (!(t is null) && t.ueGo.activeInHierarchy) return t.ueGo;
            }
            return null;
        }
        /// <summary>
        /// A tag that was never defined gives an empty array here, unlike Unity, which throws a
        /// UnityException; the tag setter above also takes any string without the check Unity
        /// makes.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) {
            var r = new List<GameObject>();
            foreach (GameObject go in PlayerLoop.objects)
                if (!go.ueDestroyed && go.tag == tag && go.activeInHierarchy) r.Add(go);
            return r.ToArray();
        }
    }
}
