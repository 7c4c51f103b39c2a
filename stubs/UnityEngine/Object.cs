// Stand-in for UnityEngine (Unity 4 engine API): Object (null semantics, Destroy, Instantiate, Find), attributes, asset types.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
    // Engine-internal members carry a "ue" prefix: src and the other stand-ins share this assembly,
    // so plain names (destroyed, started, go ...) would clash with their fields.
    public class Object {
        static int nextId;
        internal int ueId = ++nextId;
        internal static int NewId() { return ++nextId; }
        internal bool ueDestroyed;
        string _name = "";

        public virtual string name { get { return _name; } set { _name = value; } }
        public int GetInstanceID() { return ueId; }
        public override string ToString() { return ueDestroyed ? "null" : name + " (" + GetType().FullName + ")"; }
        public override int GetHashCode() { return ueId; }
        public override bool Equals(object other) {
            if (other is Object o) return Same(this, o);
            return other == null && ueDestroyed;
        }

        // Unity's comparison: a destroyed object equals null.
        static bool Same(Object a, Object b) {
            if (a is null) return b is null || b.ueDestroyed;
            if (b is null) return a.ueDestroyed;
            return ReferenceEquals(a, b);
        }
        public static bool operator ==(Object x, Object y) { return Same(x, y); }
        public static bool operator !=(Object x, Object y) { return !Same(x, y); }
        public static implicit operator bool(Object exists) { return !(exists is null) && !exists.ueDestroyed; }

        public static void Destroy(Object obj) { PlayerLoop.QueueDestroy(obj, 0f); }
        public static void Destroy(Object obj, float t) { PlayerLoop.QueueDestroy(obj, t); }

        public static void DontDestroyOnLoad(Object target) {
            GameObject go = target as GameObject;
            if (go is null && target is Component c) go = c.gameObject;
            if (go is null) return;
            go.transform.root.gameObject.dontDestroyOnLoad = true;
        }

        public static Object Instantiate(Object original) {
            if (original is null || original.ueDestroyed) throw new ArgumentException("The Object you want to instantiate is null.");
            return Cloner.Instantiate(original);
        }

        public static Object FindObjectOfType(Type type) {
            Object[] all = FindObjectsOfType(type);
            return all.Length > 0 ? all[0] : null;
        }
        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static T[] FindObjectsOfType<T>() where T : Object {
            Object[] all = FindObjectsOfType(typeof(T));
            T[] r = new T[all.Length];
            for (int i = 0; i < all.Length; i++) r[i] = (T)all[i];
            return r;
        }
        // Active scene objects only (no assets, nothing inactive), as Unity.
        public static Object[] FindObjectsOfType(Type type) {
            var r = new List<Object>();
            foreach (GameObject go in PlayerLoop.objects) {
                if (go.ueDestroyed || !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) { r.Add(go); continue; }
                foreach (Component c in go.components)
                    if (!c.ueDestroyed && type.IsInstanceOfType(c)) r.Add(c);
            }
            return r.ToArray();
        }

        internal Object ShallowCopy() { return (Object)MemberwiseClone(); }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    // Honoured by AddComponent: the listed components are added first when missing.
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute {
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }

    public class ScriptableObject : Object {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
        /// <summary>
        /// This only runs the constructor, while Unity also calls the new ScriptableObject's Awake
        /// and OnEnable.
        /// </summary>
        public static ScriptableObject CreateInstance(Type type) { return (ScriptableObject)Activator.CreateInstance(type, true); }
    }

    public class TextAsset : Object {
        string _text;
        public TextAsset(string text) { _text = text ?? ""; }
        public string text { get { return _text; } }
    }

    public class Texture : Object { }
    public sealed class Texture2D : Texture { }
    public class Material : Object {
        public Texture mainTexture { get; set; }
        public Color color { get; set; } = Color.white;
        public Vector2 mainTextureOffset { get; set; }
        public Material() { }
        /// <summary>
        /// Only the name, texture and color are copied, so mainTextureOffset keeps its default,
        /// while Unity's copy constructor copies all material properties.
        /// </summary>
        public Material(Material source) { name = source.name; mainTexture = source.mainTexture; color = source.color; }
    }

    // Deep copy of GameObject hierarchies (Object.Instantiate): new components are created with
    // Activator (so their initializers run), then the serialized fields are copied, with references
    // into the copied hierarchy remapped to the copies.
    internal static class Cloner {
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        internal static Object Instantiate(Object original) {
            GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo is null) {
                // This is a memberwise copy, so array, list and class fields stay shared with the
                // original, while Unity's Instantiate copies the serialized data into the clone.
                Object copy = original.ShallowCopy();
                copy.ueId = Object.NewId();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            GameObject root = CloneTree(srcGo, null, map);
            root.name = srcGo.name + "(Clone)";
            root.transform.localPosition = srcGo.transform.position;
            root.transform.localRotation = srcGo.transform.rotation;
            foreach (var pair in map)
                if (pair.Key is Component sc && !(sc is Transform)) CopyFields(sc, (Component)pair.Value, map);
            PlayerLoop.AddToScene(root);
            return map[original];
        }

        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map) {
            var go = new GameObject(src.name, false);
            go.tag = src.tag;
            go.layer = src.layer;
            go.activeSelfRaw = src.activeSelf;
            map[src] = go;
            map[src.transform] = go.transform;
            Transform t = go.transform, s = src.transform;
            if (!(parent is null)) t.AttachRaw(parent);
            t.localPosition = s.localPosition;
            t.localRotation = s.localRotation;
            t.localScale = s.localScale;
            foreach (Component c in src.components) {
                if (c is Transform || c.ueDestroyed) continue;
                map[c] = go.AttachNew(c.GetType(), false);
            }
            foreach (Transform ch in s.children.ToArray())
                if (!ch.gameObject.ueDestroyed) CloneTree(ch.gameObject, t, map);
            return go;
        }

        static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map) {
            foreach (FieldInfo f in Fields(src.GetType()))
                f.SetValue(dst, CopyValue(f.GetValue(src), map, 0));
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth) {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out Object n) ? n : o;
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || t.IsValueType) return v;
            if (depth > 7) return null;
            if (v is Array a) {
                Array r = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) r.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
                return r;
            }
            if (v is IList list && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) {
                var r = (IList)Activator.CreateInstance(t);
                foreach (object e in list) r.Add(CopyValue(e, map, depth + 1));
                return r;
            }
            object copy;
            try { copy = Activator.CreateInstance(t, true); } catch (MissingMethodException) { return v; }
            foreach (FieldInfo f in Fields(t)) f.SetValue(copy, CopyValue(f.GetValue(v), map, depth + 1));
            return copy;
        }

        // Fields Unity would serialize: public or [SerializeField] (plus auto-property backing
        // fields, so stand-ins written with auto-properties keep their state), not static, readonly
        // or [NonSerialized], of a serializable type; declared below Component.
        internal static FieldInfo[] Fields(Type type) {
            lock (fieldCache) {
                if (fieldCache.TryGetValue(type, out FieldInfo[] cached)) return cached;
                var r = new List<FieldInfo>();
                for (Type k = type; k != null && k != typeof(Component) && k != typeof(Object) && k != typeof(object); k = k.BaseType) {
                    foreach (FieldInfo f in k.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                        if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                        bool backing = f.Name.EndsWith(">k__BackingField", StringComparison.Ordinal);
                        if (!f.IsPublic && !backing && !f.IsDefined(typeof(SerializeField), false)) continue;
                        if (IsSerializable(f.FieldType, 0)) r.Add(f);
                    }
                }
                return fieldCache[type] = r.ToArray();
            }
        }

        static bool IsSerializable(Type t, int depth) {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsPointer || t == typeof(object) || depth > 7) return false;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType(), depth + 1);
            if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && IsSerializable(t.GetGenericArguments()[0], depth + 1);
            if (t.IsValueType) return t.Namespace == "UnityEngine" || t.IsDefined(typeof(SerializableAttribute), false);
            return t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false) && t.Namespace != "System" && !(t.Namespace ?? "").StartsWith("System.", StringComparison.Ordinal);
        }
    }
}
