// Stand-in for UnityEngine (Unity 4 engine API): Resources.Load from the Resources folder, and PrefabJson (prefab/scene JSON loader).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine {
    public sealed class Resources {
        static string root;
        public static string Root {
            get { return root ?? Path.Combine(AppContext.BaseDirectory, "Resources"); }
            set { root = value; ClearCache(); }
        }
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        internal static void ClearCache() { lock (cache) cache.Clear(); }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        // null where nothing exists, as Unity.
        public static Object Load(string path, Type systemTypeInstance) {
            if (string.IsNullOrEmpty(path)) return null;
            Type t = systemTypeInstance ?? typeof(Object);
            // This stub loads loose files from Root on disk and picks the asset kind by file
            // extension. Unity instead loads assets that were imported into the project's
            // Resources folders.
            string basePath = Path.Combine(Root, path.Replace('\\', '/'));
            string name = Path.GetFileName(path);
            if (t == typeof(GameObject) || t == typeof(Object) || typeof(Component).IsAssignableFrom(t)) {
                GameObject prefab = LoadPrefab(basePath, name);
                if (!(prefab is null)) return typeof(Component).IsAssignableFrom(t) ? prefab.GetComponent(t) : prefab;
                if (t != typeof(Object)) return null;
            }
            if (t == typeof(TextAsset) || t == typeof(Object)) {
                foreach (string ext in new[] { ".csv", ".txt", ".json", ".bytes" })
                    if (File.Exists(basePath + ext)) return Cached("text:" + basePath, () => new TextAsset(File.ReadAllText(basePath + ext)) { name = name });
                if (t == typeof(TextAsset)) return null;
            }
            if (t == typeof(Texture) || t == typeof(Texture2D) || t == typeof(Material) || t == typeof(Object)) {
                if (!File.Exists(basePath + ".png")) return null;
                // In this stub, a Material is built from a .png at that path and comes back new on
                // every call, with only names set. Unity loads a material asset and returns the
                // same object on repeated loads.
                if (t == typeof(Material)) return new Material { name = name, mainTexture = new Texture2D { name = name } };
                // Only the name is set and the .png is never read, so this texture has none of the
                // image's pixels or size, unlike a texture loaded by Unity.
                return Cached("tex:" + basePath, () => new Texture2D { name = name });
            }
            // Other asset types load themselves (e.g. the Spine stand-in's SkeletonDataAsset).
            MethodInfo loader = t.GetMethod("LoadFromResources", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy, null, new[] { typeof(string) }, null);
            if (loader != null && t.IsAssignableFrom(loader.ReturnType)) {
                try { return (Object)loader.Invoke(null, new object[] { path }); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            }
            return null;
        }

        static Object Cached(string key, Func<Object> make) {
            lock (cache) {
                if (cache.TryGetValue(key, out Object o) && !o.ueDestroyed) return o;
                return cache[key] = make();
            }
        }

        // Prefab templates are assets: not in the scene, no Awake, cached per path.
        static GameObject LoadPrefab(string basePath, string name) {
            string file = basePath + ".prefab";
            lock (cache) {
                if (cache.TryGetValue("prefab:" + basePath, out Object o) && !o.ueDestroyed) return (GameObject)o;
            }
            if (!File.Exists(file)) return null;
            try {
                return PrefabJson.LoadTemplate(File.ReadAllText(file), name, t => { lock (cache) cache["prefab:" + basePath] = t; });
            } catch (Exception e) {
                Debug.LogError("Resources: cannot read " + file + ": " + e.Message);
                return null;
            }
        }

        /// <summary>
        /// This stub unloads nothing. Unity frees the loaded assets that no object or script still
        /// references.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
    }

    // Loader of the prefab/scene JSON format (see notes/CONTRACT.md). Two phases: all objects and
    // components are created, then the fields are set, so "@path" references resolve.
    public static class PrefabJson {
        sealed class Build {
            public readonly List<GameObject> roots = new List<GameObject>();
            public readonly List<(Component comp, JsonElement json, GameObject root)> pending = new List<(Component, JsonElement, GameObject)>();
        }
        static readonly JsonDocumentOptions options = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };
        static readonly Dictionary<string, Type> typeByName = new Dictionary<string, Type>();
        static readonly Dictionary<(Type, string), MemberInfo> members = new Dictionary<(Type, string), MemberInfo>();

        // Live scene objects from one prefab object or an array of root objects; Awake/OnEnable run after all fields are set.
        public static GameObject[] InstantiateScene(string jsonText) {
            using (JsonDocument doc = JsonDocument.Parse(jsonText, options)) {
                var b = new Build();
                if (doc.RootElement.ValueKind == JsonValueKind.Array) {
                    foreach (JsonElement e in doc.RootElement.EnumerateArray()) CreateTree(e, null, b, null);
                } else {
                    CreateTree(doc.RootElement, null, b, null);
                }
                SetAll(b);
                foreach (GameObject r in b.roots) PlayerLoop.AddToScene(r);
                return b.roots.ToArray();
            }
        }

        // A template (asset) from a .prefab file; `register` caches it before its fields are set.
        internal static GameObject LoadTemplate(string jsonText, string defaultName, Action<GameObject> register) {
            using (JsonDocument doc = JsonDocument.Parse(jsonText, options)) {
                JsonElement el = doc.RootElement;
                if (el.ValueKind == JsonValueKind.Array) el = el[0];
                var b = new Build();
                GameObject go = CreateTree(el, null, b, defaultName);
                register(go);
                SetAll(b);
                return go;
            }
        }

        static GameObject CreateTree(JsonElement el, GameObject parent, Build b, string defaultName) {
            var go = new GameObject(Str(el, "name") ?? defaultName ?? "GameObject", false);
            GameObject root = parent is null ? go : parent.transform.root.gameObject;
            if (parent is null) b.roots.Add(go); else go.transform.AttachRaw(parent.transform);
            foreach (JsonProperty p in el.EnumerateObject()) {
                JsonElement v = p.Value;
                switch (p.Name) {
                    case "name": case "components": case "children": break;
                    case "tag": go.tag = v.GetString(); break;
                    case "layer":
                        int layer = v.ValueKind == JsonValueKind.Number ? v.GetInt32() : LayerMask.NameToLayer(v.GetString());
                        if (layer < 0) { Debug.LogWarning("PrefabJson: unknown layer " + v.GetRawText()); layer = 0; }
                        go.layer = layer;
                        break;
                    case "active": go.activeSelfRaw = v.GetBoolean(); break;
                    case "position": case "localPosition": go.transform.localPosition = (Vector3)Convert(v, typeof(Vector3), null, null); break;
                    case "rotation": case "localRotation": case "eulerAngles":
                        go.transform.localRotation = Quaternion.Euler((Vector3)Convert(v, typeof(Vector3), null, null)); break;
                    case "scale": case "localScale": go.transform.localScale = (Vector3)Convert(v, typeof(Vector3), null, null); break;
                    default: Debug.LogWarning("PrefabJson: unknown key \"" + p.Name + "\" on " + go.name); break;
                }
            }
            if (el.TryGetProperty("components", out JsonElement comps)) {
                foreach (JsonElement c in comps.EnumerateArray()) {
                    string typeName = Str(c, "type");
                    Type t = typeName == null ? null : ResolveType(typeName);
                    if (t == null || !typeof(Component).IsAssignableFrom(t) || t.IsAbstract) {
                        Debug.LogError("PrefabJson: unknown component type \"" + typeName + "\" on " + go.name);
                        continue;
                    }
                    Component comp = null;
                    if (t == typeof(Transform)) comp = go.transform;
                    else foreach (Component have in go.components)
                        if (have.ueAutoAdded && t.IsInstanceOfType(have)) { have.ueAutoAdded = false; comp = have; break; }
                    if (comp is null) comp = go.AddComponent(t);
                    b.pending.Add((comp, c.Clone(), root));
                }
            }
            if (el.TryGetProperty("children", out JsonElement kids))
                foreach (JsonElement k in kids.EnumerateArray()) CreateTree(k, go, b, null);
            return go;
        }

        static void SetAll(Build b) {
            foreach (var (comp, json, root) in b.pending)
                SetMembers(comp, json, b, root, "type");
        }

        static string Str(JsonElement el, string key) {
            return el.ValueKind == JsonValueKind.Object && el.TryGetProperty(key, out JsonElement v) && v.ValueKind == JsonValueKind.String ? v.GetString() : null;
        }

        // "type": a class of the Game assembly; global namespace first, then UnityEngine, then any namespace by simple name.
        static Type ResolveType(string name) {
            lock (typeByName) {
                if (typeByName.Count == 0) {
                    Type[] all;
                    try { all = typeof(Object).Assembly.GetTypes(); } catch (ReflectionTypeLoadException e) { all = Array.FindAll(e.Types, x => x != null); }
                    foreach (Type x in all) if (!typeByName.ContainsKey(x.Name)) typeByName[x.Name] = x;
                }
                Assembly asm = typeof(Object).Assembly;
                Type t = asm.GetType(name) ?? asm.GetType("UnityEngine." + name);
                if (t == null) typeByName.TryGetValue(name, out t);
                return t;
            }
        }

        static void SetMembers(object target, JsonElement json, Build b, GameObject root, string skip) {
            Type type = target.GetType();
            foreach (JsonProperty p in json.EnumerateObject()) {
                if (p.Name == skip) continue;
                MemberInfo m = Member(type, p.Name);
                if (m == null) { Debug.LogWarning("PrefabJson: " + type.Name + " has no field or property \"" + p.Name + "\""); continue; }
                try {
                    if (m is FieldInfo f) {
                        f.SetValue(target, Convert(p.Value, f.FieldType, b, root, f.GetValue(target)));
                    } else {
                        var pi = (PropertyInfo)m;
                        object cur = pi.CanRead && !pi.PropertyType.IsValueType ? pi.GetValue(target) : null;
                        pi.SetValue(target, Convert(p.Value, pi.PropertyType, b, root, cur));
                    }
                } catch (Exception e) {
                    Exception inner = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
                    Debug.LogError("PrefabJson: cannot set " + type.Name + "." + p.Name + ": " + inner.Message);
                }
            }
        }

        // Field or settable property of that name, public or private, searched up the base classes.
        static MemberInfo Member(Type type, string name) {
            lock (members) {
                if (members.TryGetValue((type, name), out MemberInfo m)) return m;
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                for (Type k = type; k != null && m == null; k = k.BaseType) {
                    m = k.GetField(name, flags);
                    if (m == null) {
                        PropertyInfo pi = k.GetProperty(name, flags);
                        if (pi != null && pi.GetIndexParameters().Length == 0 && pi.CanWrite) m = pi;
                    }
                }
                return members[(type, name)] = m;
            }
        }

        static object Convert(JsonElement v, Type t, Build b, GameObject root, object current = null) {
            if (v.ValueKind == JsonValueKind.Null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            Type nullable = Nullable.GetUnderlyingType(t);
            if (nullable != null) t = nullable;
            if (v.ValueKind == JsonValueKind.String) {
                string s = v.GetString();
                if (s.StartsWith("@", StringComparison.Ordinal) && typeof(Object).IsAssignableFrom(t)) return Reference(s.Substring(1), t, b, root);
                if (s.StartsWith("res:", StringComparison.Ordinal)) return Resources.Load(s.Substring(4), t);
                if (t == typeof(string) || t == typeof(object)) return s;
                if (t.IsEnum) return Enum.Parse(t, s, true);
                if (t == typeof(bool)) return bool.Parse(s);
                if (typeof(Object).IsAssignableFrom(t)) return s.Length == 0 ? null : throw new FormatException("expected \"@path\" or \"res:path\", got \"" + s + "\"");
                return System.Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
            }
            if (v.ValueKind == JsonValueKind.True || v.ValueKind == JsonValueKind.False) {
                bool bv = v.GetBoolean();
                return t == typeof(string) ? bv.ToString() : t == typeof(bool) || t == typeof(object) ? (object)bv : System.Convert.ChangeType(bv ? 1 : 0, t);
            }
            if (v.ValueKind == JsonValueKind.Number) {
                if (t == typeof(string)) return v.GetRawText();
                if (t.IsEnum) return Enum.ToObject(t, v.GetInt64());
                if (t == typeof(bool)) return v.GetDouble() != 0;
                if (t == typeof(object)) return v.GetDouble();
                if (t == typeof(int) || t == typeof(long) || t == typeof(short) || t == typeof(byte) || t == typeof(uint) || t == typeof(ulong))
                    return System.Convert.ChangeType(Math.Round(v.GetDouble()), t, CultureInfo.InvariantCulture);
                return System.Convert.ChangeType(v.GetDouble(), t, CultureInfo.InvariantCulture);
            }
            if (v.ValueKind == JsonValueKind.Array) {
                var items = new List<JsonElement>();
                foreach (JsonElement e in v.EnumerateArray()) items.Add(e);
                float F(int i) { return i < items.Count ? items[i].GetSingle() : 0f; }
                if (t == typeof(Vector2)) return new Vector2(F(0), F(1));
                if (t == typeof(Vector3)) return new Vector3(F(0), F(1), F(2));
                if (t == typeof(Quaternion)) return Quaternion.Euler(F(0), F(1), F(2));
                if (t == typeof(Color)) return new Color(F(0), F(1), F(2), items.Count > 3 ? F(3) : 1f);
                if (t.IsArray) {
                    Type et = t.GetElementType();
                    Array arr = Array.CreateInstance(et, items.Count);
                    for (int i = 0; i < items.Count; i++) arr.SetValue(Convert(items[i], et, b, root), i);
                    return arr;
                }
                if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) {
                    Type et = t.GetGenericArguments()[0];
                    var list = (IList)Activator.CreateInstance(t);
                    foreach (JsonElement e in items) list.Add(Convert(e, et, b, root));
                    return list;
                }
                throw new FormatException("an array cannot become " + t.Name);
            }
            // A JSON object: a nested plain class or struct, or a non-component asset (e.g. AnimationClip).
            if (typeof(Component).IsAssignableFrom(t) || t == typeof(GameObject)) throw new FormatException("use \"@path\" for " + t.Name);
            object obj = current != null && t.IsInstanceOfType(current) && !(current is Object) ? current : Activator.CreateInstance(t, true);
            SetMembers(obj, v, b, root, null);
            return obj;
        }

        // "@" is the root, "@A/B" a path from it; with several roots the first segment may name a root.
        static object Reference(string path, Type t, Build b, GameObject root) {
            GameObject target = null;
            if (path.Length == 0) target = root;
            else {
                int slash = path.IndexOf('/');
                string first = slash < 0 ? path : path.Substring(0, slash), rest = slash < 0 ? "" : path.Substring(slash + 1);
                if (b.roots.Count > 1)
                    foreach (GameObject r in b.roots)
                        if (r.name == first) { target = rest.Length == 0 ? r : r.transform.Find(rest)?.gameObject; break; }
                if (target is null) target = root.transform.Find(path)?.gameObject;
                if (target is null && first == root.name) target = rest.Length == 0 ? root : root.transform.Find(rest)?.gameObject;
            }
            if (target is null) { Debug.LogWarning("PrefabJson: no object at \"@" + path + "\" under " + root.name); return null; }
            if (t == typeof(GameObject) || t == typeof(Object)) return target;
            if (t == typeof(Transform)) return target.transform;
            Component c = target.GetComponent(t);
            if (c is null) Debug.LogWarning("PrefabJson: \"@" + path + "\" has no " + t.Name);
            return c;
        }
    }
}
