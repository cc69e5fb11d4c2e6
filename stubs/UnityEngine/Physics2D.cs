// Stand-in for Unity: 2D physics with axis-aligned boxes only. Dynamic bodies fall and are pushed
// out of the colliders that belong to no body; rays and circles query every collider, triggers too.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Step moves every simulated body that is not static by its velocity, adds gravity and
    /// resolves overlaps only for dynamic ones, then raises enter messages for contacts and trigger
    /// overlaps absent on the previous step. The pair sets kept between steps stop a message from
    /// repeating while an overlap lasts, and Clear empties them.
    /// </summary>
    public enum RigidbodyType2D { Dynamic, Kinematic, Static }

    public struct LayerMask
    {
        /// <summary>
        /// A fixed table of layer names, where Unity reads them from the project's tag and layer
        /// settings.
        /// </summary>
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Ground", "Player", "Bullet", "PlayerDead", "Flag" };

        public int value;

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };

        public static int NameToLayer(string layerName) => string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(names, layerName);

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string n in layerNames)
            {
                int l = NameToLayer(n);
                if (l >= 0) mask |= 1 << l;
            }
            return mask;
        }
    }

    public class Rigidbody2D : Component
    {
        public RigidbodyType2D bodyType = RigidbodyType2D.Dynamic;
        public bool simulated = true;
        public Vector2 velocity;
        public float gravityScale = 1f;
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();

        internal virtual Vector2 WorldSize => Vector2.zero;

        /// <summary>
        /// Rotation is ignored, so the box stays aligned to the axes, whereas Unity turns a box
        /// collider with its transform. Example: size (1, 2) at scale (2, -1) with offset (0.5, 0)
        /// on a body at (3, 0) gives centre (4, 0) and half extents (1, 1).
        /// </summary>
        internal void GetBox(out Vector2 min, out Vector2 max)
        {
            Vector3 s = transform.lossyScale;
            Vector2 size = WorldSize;
            Vector2 half = new Vector2(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y)) / 2f;
            Vector2 c = (Vector2)transform.position + new Vector2(offset.x * s.x, offset.y * s.y);
            min = c - half;
            max = c + half;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        public bool autoTiling;

        internal override Vector2 WorldSize
        {
            get
            {
                SpriteRenderer sr = autoTiling ? GetComponent<SpriteRenderer>() : null;
                return sr ? sr.size : size;
            }
        }
    }

    public class Collision2D
    {
        public Collider2D collider;
        public Collider2D otherCollider;
        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point;
        public float distance;

        public Transform transform => collider ? collider.transform : null;

        public static implicit operator bool(RaycastHit2D hit) => hit.collider;
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        public static Vector2 gravity = new Vector2(0, -9.81f);

        static readonly HashSet<(Collider2D, Collider2D)> triggerPairs = new HashSet<(Collider2D, Collider2D)>();
        static readonly HashSet<(Collider2D, Collider2D)> contactPairs = new HashSet<(Collider2D, Collider2D)>();

        internal static void Clear()
        {
            triggerPairs.Clear();
            contactPairs.Clear();
        }

        static List<Collider2D> Colliders()
        {
            var list = new List<Collider2D>();
            foreach (Object o in World.FindAll(typeof(Collider2D)))
                if (((Collider2D)o).enabled) list.Add((Collider2D)o);
            return list;
        }

        static bool Overlap(Collider2D a, Collider2D b)
        {
            a.GetBox(out Vector2 amin, out Vector2 amax);
            b.GetBox(out Vector2 bmin, out Vector2 bmax);
            return amin.x < bmax.x && bmin.x < amax.x && amin.y < bmax.y && bmin.y < amax.y;
        }

        internal static void Step(float dt)
        {
            if (dt <= 0f) return;
            List<Collider2D> colliders = Colliders();
            var solids = colliders.FindAll(c => !c.isTrigger && c.attachedRigidbody == null);
            var contacts = new HashSet<(Collider2D, Collider2D)>();
            foreach (Object o in World.FindAll(typeof(Rigidbody2D)))
            {
                var body = (Rigidbody2D)o;
                if (!body.simulated || body.bodyType == RigidbodyType2D.Static) continue;
                if (body.bodyType == RigidbodyType2D.Dynamic) body.velocity += gravity * body.gravityScale * dt;
                body.transform.position += (Vector3)(body.velocity * dt);
                if (body.bodyType != RigidbodyType2D.Dynamic) continue;
                foreach (Collider2D own in body.GetComponents<Collider2D>())
                {
                    if (own.isTrigger || !own.enabled) continue;
                    foreach (Collider2D solid in solids)
                    {
                        if (!Overlap(own, solid)) continue;
                        PushOut(body, own, solid);
                        contacts.Add((own, solid));
                    }
                }
            }
            // Only enter messages are sent here, whereas Unity also sends OnCollisionStay2D and
            // OnCollisionExit2D.
            foreach (var pair in contacts)
                if (!contactPairs.Contains(pair))
                {
                    World.SendMessage(pair.Item1.gameObject, "OnCollisionEnter2D", new Collision2D { collider = pair.Item2, otherCollider = pair.Item1 });
                    World.SendMessage(pair.Item2.gameObject, "OnCollisionEnter2D", new Collision2D { collider = pair.Item1, otherCollider = pair.Item2 });
                }
            contactPairs.Clear();
            contactPairs.UnionWith(contacts);
            StepTriggers(Colliders());
        }

        static void PushOut(Rigidbody2D body, Collider2D own, Collider2D solid)
        {
            own.GetBox(out Vector2 amin, out Vector2 amax);
            solid.GetBox(out Vector2 bmin, out Vector2 bmax);
            float left = amax.x - bmin.x, right = bmax.x - amin.x, down = amax.y - bmin.y, up = bmax.y - amin.y;
            float px = Mathf.Min(left, right), py = Mathf.Min(down, up);
            if (px < py)
            {
                float dx = left < right ? -left : right;
                body.transform.position += new Vector3(dx, 0, 0);
                if (body.velocity.x * dx < 0) body.velocity.x = 0;
            }
            else
            {
                float dy = down < up ? -down : up;
                body.transform.position += new Vector3(0, dy, 0);
                if (body.velocity.y * dy < 0) body.velocity.y = 0;
            }
        }

        /// <summary>
        /// Only OnTriggerEnter2D is sent here, whereas Unity also sends OnTriggerStay2D and
        /// OnTriggerExit2D.
        /// </summary>
        static void StepTriggers(List<Collider2D> colliders)
        {
            var now = new HashSet<(Collider2D, Collider2D)>();
            var bodies = new Dictionary<Collider2D, Rigidbody2D>();
            foreach (Collider2D c in colliders) bodies[c] = c.attachedRigidbody;
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    if (!a.isTrigger && !b.isTrigger) continue;
                    Rigidbody2D ra = bodies[a], rb = bodies[b];
                    if ((ra == null && rb == null) || ra == rb) continue;
                    if (Overlap(a, b)) now.Add((a, b));
                }
            foreach (var pair in now)
            {
                if (triggerPairs.Contains(pair)) continue;
                Collider2D a = pair.Item1, b = pair.Item2;
                if (a) SendTrigger(a, b, bodies[a]);
                if (b && a) SendTrigger(b, a, bodies[b]);
            }
            triggerPairs.Clear();
            triggerPairs.UnionWith(now);
        }

        static void SendTrigger(Collider2D self, Collider2D other, Rigidbody2D body)
        {
            World.SendMessage(self.gameObject, "OnTriggerEnter2D", other);
            if (body && body.gameObject != self.gameObject && other) World.SendMessage(body.gameObject, "OnTriggerEnter2D", other);
        }

        #region Queries
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit2D[] hits = RaycastAll(origin, direction, distance, layerMask);
            return hits.Length > 0 ? hits[0] : default;
        }

        /// <summary>Every collider on the ray, nearest first; one the ray starts in is hit at once.</summary>
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = new List<RaycastHit2D>();
            Vector2 d = direction.normalized;
            foreach (Collider2D c in Colliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                c.GetBox(out Vector2 min, out Vector2 max);
                if (RayBox(origin, d, min, max, out float t) && t <= distance)
                    hits.Add(new RaycastHit2D { collider = c, point = origin + d * t, distance = t });
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits.ToArray();
        }

        static bool RayBox(Vector2 o, Vector2 d, Vector2 min, Vector2 max, out float t)
        {
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            t = 0;
            for (int axis = 0; axis < 2; axis++)
            {
                float oa = axis == 0 ? o.x : o.y, da = axis == 0 ? d.x : d.y;
                float lo = axis == 0 ? min.x : min.y, hi = axis == 0 ? max.x : max.y;
                if (Math.Abs(da) < 1e-8f)
                {
                    if (oa < lo || oa > hi) return false;
                    continue;
                }
                float t1 = (lo - oa) / da, t2 = (hi - oa) / da;
                if (t1 > t2) (t1, t2) = (t2, t1);
                tmin = Math.Max(tmin, t1);
                tmax = Math.Min(tmax, t2);
            }
            if (tmax < Math.Max(tmin, 0f)) return false;
            t = Math.Max(tmin, 0f);
            return true;
        }

        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
        {
            foreach (Collider2D c in Colliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                c.GetBox(out Vector2 min, out Vector2 max);
                Vector2 nearest = new Vector2(Mathf.Clamp(point.x, min.x, max.x), Mathf.Clamp(point.y, min.y, max.y));
                if (Vector2.Distance(nearest, point) <= radius) return c;
            }
            return null;
        }
        #endregion
    }
}
