// Stand-in for UnityEngine's 2D physics: box and circle colliders (axis-aligned), rigidbodies moved by velocity, trigger/collision messages and overlap/ray queries.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        [SerializeField] int m_Mask;
        public int value { get => m_Mask; set => m_Mask = value; }
        public static implicit operator int(LayerMask m) => m.m_Mask;
        public static implicit operator LayerMask(int v) => new LayerMask { m_Mask = v };

        static readonly List<string> _names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
        /// <summary>Unity's built-in layers; any other name gets the next free layer on first use, as if the project defined it.</summary>
        public static int NameToLayer(string name)
        {
            if (string.IsNullOrEmpty(name)) return -1;
            int i = _names.IndexOf(name);
            if (i >= 0) return i;
            if (_names.Count >= 32) return -1;
            while (_names.Count < 8) _names.Add("");
            _names.Add(name);
            return _names.Count - 1;
        }
        public static string LayerToName(int layer) => layer >= 0 && layer < _names.Count ? _names[layer] : "";
        public static int GetMask(params string[] names)
        {
            int m = 0;
            foreach (var n in names) { int l = NameToLayer(n); if (l >= 0) m |= 1 << l; }
            return m;
        }
    }

    [Serializable]
    public struct Bounds
    {
        public Vector3 center, extents;
        public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }
        public Vector3 size { get => extents * 2f; set => extents = value * 0.5f; }
        public Vector3 min => center - extents;
        public Vector3 max => center + extents;
        /// <summary>
        /// Only x and y are tested in this stub, while Unity's Bounds.Contains also checks z.
        /// </summary>
        public bool Contains(Vector3 p) => p.x >= min.x && p.x <= max.x && p.y >= min.y && p.y <= max.y;
        /// <summary>
        /// Z is ignored here too, unlike Unity, which intersects in all three axes.
        /// </summary>
        public bool Intersects(Bounds b) => min.x <= b.max.x && max.x >= b.min.x && min.y <= b.max.y && max.y >= b.min.y;
        public override string ToString() => $"Center: {center}, Extents: {extents}";
    }

    public enum RigidbodyType2D { Dynamic, Kinematic, Static }
    public enum ForceMode2D { Force, Impulse }
    [Flags] public enum RigidbodyConstraints2D { None = 0, FreezePositionX = 1, FreezePositionY = 2, FreezeRotation = 4, FreezePosition = 3, FreezeAll = 7 }

    public sealed class Rigidbody2D : Component
    {
        internal static readonly List<Rigidbody2D> all = new List<Rigidbody2D>();
        internal Vector2? moveTarget;
        public Rigidbody2D() { all.Add(this); }
        public Vector2 velocity { get; set; }
        public RigidbodyType2D bodyType { get; set; }
        public bool isKinematic { get => bodyType == RigidbodyType2D.Kinematic; set => bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; }
        public bool simulated { get; set; } = true;
        /// <summary>
        /// Stored only; the stub's step never applies gravity, while Unity pulls dynamic bodies
        /// down by gravity times this scale.
        /// </summary>
        public float gravityScale { get; set; } = 1f;
        public float mass { get; set; } = 1f;
        public RigidbodyConstraints2D constraints { get; set; }
        public Vector2 position { get => transform.position; set => transform.position = new Vector3(value.x, value.y, transform.position.z); }
        public void MovePosition(Vector2 p) => moveTarget = p;
        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            if (bodyType != RigidbodyType2D.Dynamic) return;
            velocity += mode == ForceMode2D.Impulse ? force / mass : force * Time.deltaTime / mass;
        }
    }

    public abstract class Collider2D : Behaviour
    {
        internal static readonly List<Collider2D> all = new List<Collider2D>();
        protected Collider2D() { all.Add(this); }
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }
        public Rigidbody2D attachedRigidbody => gameObject == null ? null : gameObject.GetComponentInParent<Rigidbody2D>(true);
        public Bounds bounds { get { var (c, h) = Box(); return new Bounds(c, h * 2f); } }
        public bool OverlapPoint(Vector2 p) => Physics2D.Contains(this, p, 0f);

        internal Vector2 Center
        {
            get { var s = transform.lossyScale; return (Vector2)transform.position + new Vector2(offset.x * s.x, offset.y * s.y); }
        }
        /// <summary>World centre and half-size of the shape's box (a circle's enclosing box).</summary>
        internal abstract (Vector2 center, Vector2 half) Box();
        internal bool Live => !destroyed && enabled && gameObject != null && gameObject.activeInHierarchy;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
        internal override (Vector2, Vector2) Box()
        {
            var s = transform.lossyScale;
            return (Center, new Vector2(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y)) * 0.5f);
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;
        internal float WorldRadius { get { var s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y)); } }
        internal override (Vector2, Vector2) Box() { var r = WorldRadius; return (Center, new Vector2(r, r)); }
    }

    public class Collision2D
    {
        internal Collision2D(Collider2D collider, Collider2D otherCollider) { this.collider = collider; this.otherCollider = otherCollider; }
        /// <summary>The other object's collider.</summary>
        public Collider2D collider { get; }
        /// <summary>This object's collider.</summary>
        public Collider2D otherCollider { get; }
        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;
        public Rigidbody2D rigidbody => collider.attachedRigidbody;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public Vector2 normal { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform => collider != null ? collider.transform : null;
        public Rigidbody2D rigidbody => collider != null ? collider.attachedRigidbody : null;
        public static implicit operator bool(RaycastHit2D h) => h.collider != null;
    }

    public static class Physics2D
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = ~0;
        public static bool queriesHitTriggers { get; set; } = true;

        // ---------- queries ----------
        static IEnumerable<Collider2D> Candidates(int layerMask)
        {
            PruneDestroyed();
            return Collider2D.all.Where(c => c.Live && (layerMask & (1 << c.gameObject.layer)) != 0 && (queriesHitTriggers || !c.isTrigger));
        }
        static void PruneDestroyed() { Collider2D.all.RemoveAll(c => c.destroyed); Rigidbody2D.all.RemoveAll(r => r.destroyed); }

        /// <summary>True when the circle (p, r) touches the collider; r = 0 tests a point.</summary>
        internal static bool Contains(Collider2D c, Vector2 p, float r)
        {
            if (c is CircleCollider2D cc) return (p - cc.Center).sqrMagnitude <= Sq(cc.WorldRadius + r) + 1e-6f;
            var (center, half) = c.Box();
            float dx = Mathf.Max(Mathf.Abs(p.x - center.x) - half.x, 0), dy = Mathf.Max(Mathf.Abs(p.y - center.y) - half.y, 0);
            return dx * dx + dy * dy <= r * r + 1e-6f;
        }
        static bool BoxTouches(Collider2D c, Vector2 center, Vector2 half)
        {
            if (c is CircleCollider2D cc)
            {
                var p = cc.Center; float r = cc.WorldRadius;
                float dx = Mathf.Max(Mathf.Abs(p.x - center.x) - half.x, 0), dy = Mathf.Max(Mathf.Abs(p.y - center.y) - half.y, 0);
                return dx * dx + dy * dy <= r * r + 1e-6f;
            }
            var (c2, h2) = c.Box();
            return Mathf.Abs(center.x - c2.x) <= half.x + h2.x && Mathf.Abs(center.y - c2.y) <= half.y + h2.y;
        }
        static float Sq(float f) => f * f;

        public static Collider2D OverlapPoint(Vector2 point, int layerMask = DefaultRaycastLayers) => Candidates(layerMask).FirstOrDefault(c => Contains(c, point, 0f));
        public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask = DefaultRaycastLayers) => Candidates(layerMask).Where(c => Contains(c, point, 0f)).ToArray();
        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask = DefaultRaycastLayers) => Candidates(layerMask).FirstOrDefault(c => Contains(c, point, radius));
        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers) => Candidates(layerMask).Where(c => Contains(c, point, radius)).ToArray();
        /// <summary>
        /// The angle is ignored and the box stays axis-aligned, whereas Unity rotates the box by
        /// it.
        /// </summary>
        public static Collider2D OverlapBox(Vector2 point, Vector2 size, float angle, int layerMask = DefaultRaycastLayers) => Candidates(layerMask).FirstOrDefault(c => BoxTouches(c, point, size * 0.5f));
        /// <summary>
        /// The angle is ignored here as well, unlike Unity.
        /// </summary>
        public static Collider2D[] OverlapBoxAll(Vector2 point, Vector2 size, float angle, int layerMask = DefaultRaycastLayers) => Candidates(layerMask).Where(c => BoxTouches(c, point, size * 0.5f)).ToArray();

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
            => RaycastAll(origin, direction, distance, layerMask).FirstOrDefault();
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            var d = direction.normalized;
            var hits = new List<RaycastHit2D>();
            foreach (var c in Candidates(layerMask))
            {
                float t; Vector2 n;
                if (!Ray(c, origin, d, out t, out n) || t > distance) continue;
                hits.Add(new RaycastHit2D { collider = c, distance = t, point = origin + d * t, normal = n });
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }

        static bool Ray(Collider2D c, Vector2 o, Vector2 d, out float t, out Vector2 normal)
        {
            t = 0; normal = -d;
            if (c is CircleCollider2D cc)
            {
                var m = o - cc.Center; float r = cc.WorldRadius, b = Vector2.Dot(m, d), q = m.sqrMagnitude - r * r;
                if (q <= 0) return true; // starts inside
                float disc = b * b - q;
                if (b > 0 || disc < 0) return false;
                t = -b - Mathf.Sqrt(disc);
                normal = (o + d * t - cc.Center).normalized;
                return true;
            }
            var (center, half) = c.Box();
            Vector2 min = center - half, max = center + half;
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity; Vector2 nmin = Vector2.zero;
            for (int i = 0; i < 2; i++)
            {
                if (Mathf.Abs(d[i]) < 1e-8f) { if (o[i] < min[i] || o[i] > max[i]) return false; continue; }
                float t1 = (min[i] - o[i]) / d[i], t2 = (max[i] - o[i]) / d[i];
                var n = i == 0 ? Vector2.left : Vector2.down;
                if (t1 > t2) { (t1, t2) = (t2, t1); n = -n; }
                if (t1 > tmin) { tmin = t1; nmin = n; }
                tmax = Mathf.Min(tmax, t2);
                if (tmin > tmax) return false;
            }
            if (tmax < 0) return false;
            if (tmin < 0) return true; // starts inside
            t = tmin; normal = nmin;
            return true;
        }

        // ---------- the simulation step ----------
        static readonly Dictionary<(Collider2D, Collider2D), bool> _contacts = new Dictionary<(Collider2D, Collider2D), bool>();

        static bool Touching(Collider2D a, Collider2D b)
        {
            if (a is CircleCollider2D ca) return Contains(b, ca.Center, ca.WorldRadius);
            if (b is CircleCollider2D) return Touching(b, a);
            var (c1, h1) = a.Box(); var (c2, h2) = b.Box();
            return Mathf.Abs(c1.x - c2.x) < h1.x + h2.x && Mathf.Abs(c1.y - c2.y) < h1.y + h2.y;
        }

        /// <summary>One physics step: moves rigidbodies by velocity, then sends trigger and collision enter/stay/exit messages.</summary>
        internal static void Step()
        {
            PruneDestroyed();
            float dt = Time.deltaTime;
            // Bodies are moved straight to their next position with no collision response, so
            // solids pass through each other; Unity's step pushes them apart.
            foreach (var rb in Rigidbody2D.all.ToList())
            {
                if (rb.destroyed || rb.gameObject == null || !rb.gameObject.activeInHierarchy || !rb.simulated || rb.bodyType == RigidbodyType2D.Static) { rb.moveTarget = null; continue; }
                var t = rb.transform; var p = t.position;
                Vector2 next = rb.moveTarget ?? (Vector2)p + rb.velocity * dt;
                rb.moveTarget = null;
                if ((rb.constraints & RigidbodyConstraints2D.FreezePositionX) != 0) next.x = p.x;
                if ((rb.constraints & RigidbodyConstraints2D.FreezePositionY) != 0) next.y = p.y;
                if (next.x != p.x || next.y != p.y) t.position = new Vector3(next.x, next.y, p.z);
            }

            var live = Collider2D.all.Where(c => c.Live).Select(c => (c, rb: c.attachedRigidbody)).ToList();
            var now = new Dictionary<(Collider2D, Collider2D), bool>();
            for (int i = 0; i < live.Count; i++)
                for (int j = i + 1; j < live.Count; j++)
                {
                    var (a, ra) = live[i]; var (b, rb) = live[j];
                    if (ReferenceEquals(a.gameObject, b.gameObject)) continue;
                    if (ra != null && ReferenceEquals(ra, rb)) continue;
                    bool trigger = a.isTrigger || b.isTrigger;
                    // a collision needs a dynamic body on one side, as in Unity; a trigger needs nothing
                    if (!trigger && !(ra != null && ra.bodyType == RigidbodyType2D.Dynamic) && !(rb != null && rb.bodyType == RigidbodyType2D.Dynamic)) continue;
                    if (!Touching(a, b)) continue;
                    var key = a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a);
                    now[key] = trigger;
                }

            foreach (var kv in _contacts.Where(kv => !now.ContainsKey(kv.Key)).ToList())
            {
                _contacts.Remove(kv.Key);
                Send(kv.Key.Item1, kv.Key.Item2, kv.Value, "Exit");
            }
            foreach (var kv in now)
            {
                bool known = _contacts.ContainsKey(kv.Key);
                _contacts[kv.Key] = kv.Value;
                Send(kv.Key.Item1, kv.Key.Item2, kv.Value, known ? "Stay" : "Enter");
            }
        }

        static void Send(Collider2D a, Collider2D b, bool trigger, string phase)
        {
            string name = (trigger ? "OnTrigger" : "OnCollision") + phase + "2D";
            Deliver(a, b, name, trigger ? b : (object)new Collision2D(b, a));
            Deliver(b, a, name, trigger ? a : (object)new Collision2D(a, b));
        }

        /// <summary>Sends the message to every MonoBehaviour (enabled or not, as Unity does) on the collider's object and its rigidbody's object.</summary>
        static void Deliver(Collider2D self, Collider2D other, string name, object arg)
        {
            if (self.destroyed || self.gameObject == null) return;
            var targets = new List<GameObject> { self.gameObject };
            var body = self.attachedRigidbody;
            if (body != null && body.gameObject != self.gameObject) targets.Add(body.gameObject);
            foreach (var go in targets)
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                foreach (var m in go.GetComponents<MonoBehaviour>())
                    if (!m.destroyed) Player.Call(m, name, arg);
            }
        }
    }
}
