// Stand-in for UnityEngine (Unity 4 engine API): colliders, Rigidbody2D, Physics2D (AABB triggers, gravity, landing), LayerMask.
using System;
using System.Collections.Generic;

namespace UnityEngine {
    // 3D colliders exist only as data.
    public class Collider : Component {
        [SerializeField] bool m_Enabled = true;
        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
    }
    public sealed class BoxCollider : Collider {
        [SerializeField] Vector3 m_Size = Vector3.one;
        public Vector3 size { get { return m_Size; } set { m_Size = value; } }
    }

    public class Collider2D : Behaviour {
        [SerializeField] bool m_IsTrigger;
        [SerializeField] Vector2 m_Offset;
        public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }
        public Vector2 offset { get { return m_Offset; } set { m_Offset = value; } }
        // World axis-aligned box: position + offset, size times lossy scale.
        internal virtual bool GetBox(out Vector2 min, out Vector2 max) { min = max = Vector2.zero; return false; }
        internal bool Live { get { return !ueDestroyed && ueEnabled && ueGo.activeInHierarchy; } }
    }
    public sealed class BoxCollider2D : Collider2D {
        [SerializeField] Vector2 m_Size = Vector2.one;
        public Vector2 size { get { return m_Size; } set { m_Size = value; } }
        /// <summary>
        /// The object's rotation is ignored, so the box stays axis-aligned, while Unity turns a
        /// BoxCollider2D with its transform.
        /// </summary>
        internal override bool GetBox(out Vector2 min, out Vector2 max) {
            Vector3 p = ueGo.transform.position, s = ueGo.transform.lossyScale;
            float cx = p.x + offset.x * s.x, cy = p.y + offset.y * s.y;
            float hx = Math.Abs(m_Size.x * s.x) * 0.5f, hy = Math.Abs(m_Size.y * s.y) * 0.5f;
            min = new Vector2(cx - hx, cy - hy);
            max = new Vector2(cx + hx, cy + hy);
            return true;
        }
    }

    public sealed class Rigidbody2D : Component {
        [SerializeField] float m_GravityScale = 1f;
        [SerializeField] bool m_IsKinematic;
        public float gravityScale { get { return m_GravityScale; } set { m_GravityScale = value; } }
        public bool isKinematic { get { return m_IsKinematic; } set { m_IsKinematic = value; } }
        public Vector2 velocity { get; set; }
        // Force mode: the force acts over one physics step (0.02 s) on a mass of 1.
        public void AddForce(Vector2 force) { if (!m_IsKinematic) velocity += force * 0.02f; }
    }

    public class Collision2D {
        public GameObject gameObject { get; internal set; }
    }

    public class Physics2D {
        public static Vector2 gravity = new Vector2(0f, -9.81f);
        static readonly bool[,] ignored = new bool[32, 32];
        static readonly Dictionary<long, Collider2D[]> triggerPairs = new Dictionary<long, Collider2D[]>();
        static HashSet<long> contacts = new HashSet<long>();

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true) {
            if (layer1 < 0 || layer1 > 31 || layer2 < 0 || layer2 > 31) { Debug.LogError("IgnoreLayerCollision: layer numbers must be between 0 and 31"); return; }
            ignored[layer1, layer2] = ignored[layer2, layer1] = ignore;
        }
        internal static void Reset() {
            Array.Clear(ignored, 0, ignored.Length);
            triggerPairs.Clear();
            contacts.Clear();
        }

        static long Key(Collider2D a, Collider2D b) {
            int i = a.GetInstanceID(), j = b.GetInstanceID();
            return i < j ? ((long)i << 32) | (uint)j : ((long)j << 32) | (uint)i;
        }
        static bool Ignored(GameObject a, GameObject b) { return ignored[a.layer & 31, b.layer & 31]; }
        static bool Overlap(Vector2 amin, Vector2 amax, Vector2 bmin, Vector2 bmax) {
            return amin.x < bmax.x && bmin.x < amax.x && amin.y < bmax.y && bmin.y < amax.y;
        }

        internal static void Step(float dt) {
            var live = new List<Collider2D>();
            foreach (Collider2D c in PlayerLoop.colliders) if (c.Live) live.Add(c);
            if (dt > 0) MoveBodies(dt, live);
            Triggers(live);
        }

        // Non-kinematic bodies fall and move by velocity until their collider rests on a solid
        // collider of another object; then they stop and OnCollisionEnter2D goes to both, once.
        static void MoveBodies(float dt, List<Collider2D> live) {
            var touching = new HashSet<long>();
            var events = new List<(GameObject to, Collision2D col)>();
            foreach (Rigidbody2D rb in PlayerLoop.bodies) {
                if (rb.ueDestroyed || rb.isKinematic || !rb.gameObject.activeInHierarchy) continue;
                Transform t = rb.transform;
                Vector2 v = rb.velocity + gravity * (rb.gravityScale * dt);
                Vector3 p = t.position;
                t.position = new Vector3(p.x + v.x * dt, p.y + v.y * dt, p.z);
                rb.velocity = v;
                foreach (Collider2D own in rb.gameObject.GetComponents<Collider2D>()) {
                    if (!own.Live || own.isTrigger) continue;
                    foreach (Collider2D other in live) {
                        if (other.isTrigger || ReferenceEquals(other.gameObject, rb.gameObject) || Ignored(rb.gameObject, other.gameObject)) continue;
                        if (!own.GetBox(out Vector2 amin, out Vector2 amax) || !other.GetBox(out Vector2 bmin, out Vector2 bmax)) continue;
                        if (!Overlap(amin, amax, bmin, bmax)) continue;
                        // Push out along the axis of least penetration.
                        float up = bmax.y - amin.y, down = amax.y - bmin.y, rightPush = bmax.x - amin.x, leftPush = amax.x - bmin.x;
                        float py = up < down ? up : -down, px = rightPush < leftPush ? rightPush : -leftPush;
                        Vector3 q = t.position;
                        if (Math.Abs(py) <= Math.Abs(px)) { t.position = new Vector3(q.x, q.y + py, q.z); rb.velocity = Vector2.zero; }
                        else { t.position = new Vector3(q.x + px, q.y, q.z); rb.velocity = new Vector2(0f, rb.velocity.y); }
                        long key = Key(own, other);
                        touching.Add(key);
                        if (contacts.Contains(key)) continue;
                        contacts.Add(key);
                        events.Add((rb.gameObject, new Collision2D { gameObject = other.gameObject }));
                        events.Add((other.gameObject, new Collision2D { gameObject = rb.gameObject }));
                    }
                }
            }
            contacts = touching;
            foreach (var e in events) PlayerLoop.SendCollisionMessage(e.to, m => m.OnCollisionEnter2D, e.col);
        }

        // Every overlapping pair of live colliders of different objects, at least one a trigger.
        static void Triggers(List<Collider2D> live) {
            int n = live.Count;
            var mins = new Vector2[n];
            var maxs = new Vector2[n];
            var has = new bool[n];
            for (int i = 0; i < n; i++) has[i] = live[i].GetBox(out mins[i], out maxs[i]);
            var current = new HashSet<long>();
            var enters = new List<Collider2D[]>();
            // Sweep along x: only boxes whose x ranges meet are compared.
            var order = new int[n];
            for (int i = 0; i < n; i++) order[i] = i;
            Array.Sort(order, (p, q) => mins[p].x != mins[q].x ? mins[p].x.CompareTo(mins[q].x) : p.CompareTo(q));
            for (int oi = 0; oi < n; oi++) {
                int i = order[oi];
                if (!has[i]) continue;
                Collider2D a = live[i];
                for (int oj = oi + 1; oj < n && mins[order[oj]].x < maxs[i].x; oj++) {
                    int j = order[oj];
                    Collider2D b = live[j];
                    // A pair here needs only one trigger, while Unity also needs a Rigidbody2D on
                    // at least one of the two objects before it sends trigger messages.
                    if (!has[j] || (!a.isTrigger && !b.isTrigger) || ReferenceEquals(a.gameObject, b.gameObject)) continue;
                    if (Ignored(a.gameObject, b.gameObject) || !Overlap(mins[i], maxs[i], mins[j], maxs[j])) continue;
                    long key = Key(a, b);
                    current.Add(key);
                    if (!triggerPairs.ContainsKey(key)) { var pair = new[] { a, b }; triggerPairs[key] = pair; enters.Add(pair); }
                }
            }
            var exits = new List<Collider2D[]>();
            foreach (var kv in new List<KeyValuePair<long, Collider2D[]>>(triggerPairs)) {
                if (current.Contains(kv.Key)) continue;
                triggerPairs.Remove(kv.Key);
                // A pair that ended because a collider went away is just dropped (Unity 4 sends nothing).
                if (kv.Value[0].Live && kv.Value[1].Live) exits.Add(kv.Value);
            }
            // Only enter and exit messages are sent, while Unity also sends OnTriggerStay2D for as
            // long as a pair keeps overlapping.
            foreach (Collider2D[] p in enters) {
                PlayerLoop.SendCollisionMessage(p[0].gameObject, m => m.OnTriggerEnter2D, p[1]);
                PlayerLoop.SendCollisionMessage(p[1].gameObject, m => m.OnTriggerEnter2D, p[0]);
            }
            foreach (Collider2D[] p in exits) {
                PlayerLoop.SendCollisionMessage(p[0].gameObject, m => m.OnTriggerExit2D, p[1]);
                PlayerLoop.SendCollisionMessage(p[1].gameObject, m => m.OnTriggerExit2D, p[0]);
            }
        }
    }

    public struct LayerMask {
        /// <summary>
        /// These layer names are a fixed table, while Unity reads them from the project's layer
        /// settings.
        /// </summary>
        static readonly string[] names = new string[32];
        static LayerMask() {
            names[0] = "Default"; names[1] = "TransparentFX"; names[2] = "Ignore Raycast"; names[4] = "Water"; names[5] = "UI";
            names[8] = "Reward"; names[9] = "Floor";
        }
        public static int NameToLayer(string layerName) { return layerName == null ? -1 : Array.IndexOf(names, layerName); }
    }
}
